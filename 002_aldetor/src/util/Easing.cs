/*
 * Declares easing curve signatures in float and double forms and names the curve kinds.
 */
using System;

namespace aldetor.util {

	/// <summary>
	/// The parameters follow the widely used Penner order: elapsed time, start value, change in
	/// value, duration.
	/// </summary>
	public delegate float EasingEquationDelegate (float _t, float _b, float _c, float _d);
	public delegate double EasingDoubleEquationDelegate (double _t, double _b, double _c, double _d);

	/// <summary>
	/// Enum for different Easing functions
	/// </summary>
	public enum SplineEasing {
		/// <summary>
		/// Apart from Linear, each curve family comes in In, Out, InOut and OutIn variants.
		/// </summary>
		Linear,
		QuadOut,
		QuadIn,
		QuadOutIn,
		QuadInOut,
		ExpoOut,
		ExpoIn,
		ExpoOutIn,
		ExpoInOut,
		CircOut,
		CircIn,
		CircOutIn,
		CircInOut,
		BounceIn,
		BounceOut,
		BounceInOut,
		BounceOutIn,
		BackIn,
		BackOut,
		BackInOut,
		BackOutIn,
		SineIn,
		SineOut,
		SineInOut,
		SineOutIn,
		CubicIn,
		CubicOut,
		CubicInOut,
		CubicOutIn,
		QuartIn,
		QuartOut,
		QuartInOut,
		QuartOutIn,
		QuintIn,
		QuintOut,
		QuintInOut,
		QuintOutIn,
		ElasticIn,
		ElasticOut,
		ElasticInOut,
		ElasticOutIn
	}

}
