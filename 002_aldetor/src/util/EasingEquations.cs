/*
 * The easing curves of EasingDoubleEquations in single precision, for ValueEasing.
 */
namespace aldetor.util
{
	/// <summary>
	/// Each method widens its four float arguments to double, which is exact, calls the method of
	/// the same name on EasingDoubleEquations with them in the same order, and narrows the result
	/// back to float, so a value here matches the double curve up to float rounding.
	/// </summary>
	public static class EasingEquations
	{
		/// <summary>
		/// The cast to float rounds the double result to the nearest float, so 0.1 comes back as
		/// 0.100000001490116. A double beyond the float range of about ±3.4e38 becomes infinity,
		/// and NaN stays NaN.
		/// </summary>
		public static float Linear(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.Linear(_t, _b, _c, _d); }
		public static float QuadEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuadEaseIn(_t, _b, _c, _d); }
		public static float QuadEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuadEaseOut(_t, _b, _c, _d); }
		public static float QuadEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuadEaseInOut(_t, _b, _c, _d); }
		public static float QuadEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuadEaseOutIn(_t, _b, _c, _d); }
		public static float ExpoEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ExpoEaseIn(_t, _b, _c, _d); }
		public static float ExpoEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ExpoEaseOut(_t, _b, _c, _d); }
		public static float ExpoEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ExpoEaseInOut(_t, _b, _c, _d); }
		public static float ExpoEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ExpoEaseOutIn(_t, _b, _c, _d); }
		public static float CircEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CircEaseIn(_t, _b, _c, _d); }
		public static float CircEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CircEaseOut(_t, _b, _c, _d); }
		public static float CircEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CircEaseInOut(_t, _b, _c, _d); }
		public static float CircEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CircEaseOutIn(_t, _b, _c, _d); }
		public static float BounceEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BounceEaseIn(_t, _b, _c, _d); }
		public static float BounceEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BounceEaseOut(_t, _b, _c, _d); }
		public static float BounceEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BounceEaseInOut(_t, _b, _c, _d); }
		public static float BounceEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BounceEaseOutIn(_t, _b, _c, _d); }
		public static float BackEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BackEaseIn(_t, _b, _c, _d); }
		public static float BackEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BackEaseOut(_t, _b, _c, _d); }
		public static float BackEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BackEaseInOut(_t, _b, _c, _d); }
		public static float BackEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.BackEaseOutIn(_t, _b, _c, _d); }
		public static float SineEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.SineEaseIn(_t, _b, _c, _d); }
		public static float SineEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.SineEaseOut(_t, _b, _c, _d); }
		public static float SineEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.SineEaseInOut(_t, _b, _c, _d); }
		public static float SineEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.SineEaseOutIn(_t, _b, _c, _d); }
		public static float CubicEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CubicEaseIn(_t, _b, _c, _d); }
		public static float CubicEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CubicEaseOut(_t, _b, _c, _d); }
		public static float CubicEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CubicEaseInOut(_t, _b, _c, _d); }
		public static float CubicEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.CubicEaseOutIn(_t, _b, _c, _d); }
		public static float QuartEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuartEaseIn(_t, _b, _c, _d); }
		public static float QuartEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuartEaseOut(_t, _b, _c, _d); }
		public static float QuartEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuartEaseInOut(_t, _b, _c, _d); }
		public static float QuartEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuartEaseOutIn(_t, _b, _c, _d); }
		public static float QuintEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuintEaseIn(_t, _b, _c, _d); }
		public static float QuintEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuintEaseOut(_t, _b, _c, _d); }
		public static float QuintEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuintEaseInOut(_t, _b, _c, _d); }
		public static float QuintEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.QuintEaseOutIn(_t, _b, _c, _d); }
		public static float ElasticEaseIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ElasticEaseIn(_t, _b, _c, _d); }
		public static float ElasticEaseOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ElasticEaseOut(_t, _b, _c, _d); }
		public static float ElasticEaseInOut(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ElasticEaseInOut(_t, _b, _c, _d); }
		public static float ElasticEaseOutIn(float _t, float _b, float _c, float _d) { return (float)EasingDoubleEquations.ElasticEaseOutIn(_t, _b, _c, _d); }
	}
}
