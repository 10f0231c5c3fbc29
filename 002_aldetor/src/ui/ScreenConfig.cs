/*
 * Holds a one-shot closed callback that is cleared before it is invoked, so it fires at most once,
 * even if reentered.
 */
using System;

namespace aldetor.ui
{
	public class ScreenConfig
	{
		public Action ClosedCallback = null;

		public void CallClosedCallback() {
			if(ClosedCallback != null) {
				var cb = ClosedCallback;
				ClosedCallback = null;
				cb();
			}
		}
	}

	public class TypedScreenConfig<T>
	{
		public Action<T> ClosedCallback = null;

		public void CallClosedCallback(T _val) {
			if(ClosedCallback != null) {
				var cb = ClosedCallback;
				ClosedCallback = null;
				cb(_val);
			}
		}
	}
}
