/*
 * The easing curves of EasingDoubleEquations in single precision, for ValueEasing.
 */
namespace aldetor.util
{
	public static class EasingEquations
	{
		public static float Linear(float t, float b, float c, float d) { return (float)EasingDoubleEquations.Linear(t, b, c, d); }
		public static float QuadEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuadEaseIn(t, b, c, d); }
		public static float QuadEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuadEaseOut(t, b, c, d); }
		public static float QuadEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuadEaseInOut(t, b, c, d); }
		public static float QuadEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuadEaseOutIn(t, b, c, d); }
		public static float ExpoEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ExpoEaseIn(t, b, c, d); }
		public static float ExpoEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ExpoEaseOut(t, b, c, d); }
		public static float ExpoEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ExpoEaseInOut(t, b, c, d); }
		public static float ExpoEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ExpoEaseOutIn(t, b, c, d); }
		public static float CircEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CircEaseIn(t, b, c, d); }
		public static float CircEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CircEaseOut(t, b, c, d); }
		public static float CircEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CircEaseInOut(t, b, c, d); }
		public static float CircEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CircEaseOutIn(t, b, c, d); }
		public static float BounceEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BounceEaseIn(t, b, c, d); }
		public static float BounceEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BounceEaseOut(t, b, c, d); }
		public static float BounceEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BounceEaseInOut(t, b, c, d); }
		public static float BounceEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BounceEaseOutIn(t, b, c, d); }
		public static float BackEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BackEaseIn(t, b, c, d); }
		public static float BackEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BackEaseOut(t, b, c, d); }
		public static float BackEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BackEaseInOut(t, b, c, d); }
		public static float BackEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.BackEaseOutIn(t, b, c, d); }
		public static float SineEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.SineEaseIn(t, b, c, d); }
		public static float SineEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.SineEaseOut(t, b, c, d); }
		public static float SineEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.SineEaseInOut(t, b, c, d); }
		public static float SineEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.SineEaseOutIn(t, b, c, d); }
		public static float CubicEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CubicEaseIn(t, b, c, d); }
		public static float CubicEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CubicEaseOut(t, b, c, d); }
		public static float CubicEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CubicEaseInOut(t, b, c, d); }
		public static float CubicEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.CubicEaseOutIn(t, b, c, d); }
		public static float QuartEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuartEaseIn(t, b, c, d); }
		public static float QuartEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuartEaseOut(t, b, c, d); }
		public static float QuartEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuartEaseInOut(t, b, c, d); }
		public static float QuartEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuartEaseOutIn(t, b, c, d); }
		public static float QuintEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuintEaseIn(t, b, c, d); }
		public static float QuintEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuintEaseOut(t, b, c, d); }
		public static float QuintEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuintEaseInOut(t, b, c, d); }
		public static float QuintEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.QuintEaseOutIn(t, b, c, d); }
		public static float ElasticEaseIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ElasticEaseIn(t, b, c, d); }
		public static float ElasticEaseOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ElasticEaseOut(t, b, c, d); }
		public static float ElasticEaseInOut(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ElasticEaseInOut(t, b, c, d); }
		public static float ElasticEaseOutIn(float t, float b, float c, float d) { return (float)EasingDoubleEquations.ElasticEaseOutIn(t, b, c, d); }
	}
}
