/*
 * Two species values for crew members; Human is the default value.
 */
namespace aldetor.crewmember {

	public enum CrewMemberSpecies {
		Human,
		Alien
	};
}
