/*
 * Crew member perk kinds; None is the enum's default zero value.
 */
namespace aldetor.crewmember {

	public enum CrewMemberPerkTypes {
		None,
		Income,
		OfflineIncome,
		Duration,
		ExtraLootChance,
		BonusLevel,
	}
}
