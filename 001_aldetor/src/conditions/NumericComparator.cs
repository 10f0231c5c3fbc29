/*
 * Five comparison operators for numeric conditions, ordered from less to greater.
 */
namespace aldetor.conditions {

	public enum NumericComparator {
		less,
		lessOrEqual,
		equals,
		greaterOrEqual,
		greater
	}
}
