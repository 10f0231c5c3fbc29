namespace aldetor.conditions {

	// the balancing data and the command blobs store these as numbers: add new kinds at the end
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
