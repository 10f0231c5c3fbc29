/*
 * Selects whether a boolean check passes on true or on false.
 */
namespace aldetor.conditions {

	public enum BooleanComparator {
		isTrue,
		isFalse
	}
}
