/*
 * The values of the game's state that a Condition can test. The numbers are stored in the
 * balancing data and in the tutorial command blobs, so new kinds go at the end.
 */
namespace aldetor.conditions {

	public enum ConditionType {
		Credits,
		HighestFloor,
		FloorLevel,
		ShipsBought,
		CrewCount,
		SessionCount,
		InABGroup
	}
}
