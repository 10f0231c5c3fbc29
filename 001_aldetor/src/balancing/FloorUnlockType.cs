/*
 * Floor unlock kinds; None is the enum's default zero value.
 */
namespace aldetor.balancing {
	public enum FloorUnlockType {
		None,
		Auto_Unload,
		New_Ship,
		Bonus_50,
		Bonus_100,
	}
}
