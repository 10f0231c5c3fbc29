/*
 * Moves a double from a start value to an end value over a duration by passing the elapsed time to
 * an easing equation. The equation comes from a table keyed by SplineEasing, or is supplied
 * directly. Callers advance time with Increase or jump with SetTime, then read Current, which
 * holds the last computed value between those calls. EndReached reports when elapsed has reached
 * the duration.
 */
using System;

namespace aldetor.util
{
	public class DoubleEasing
	{
		/// <summary>
		/// Built once by the static constructor and indexed by the integer value of a SplineEasing
		/// member, so an easing value above the largest member, or below zero, throws
		/// IndexOutOfRangeException in the constructor.
		/// </summary>
		private static EasingDoubleEquationDelegate[] easingLookup;
		static DoubleEasing()
		{
			int max = 0;

			foreach (SplineEasing enumValue in Enum.GetValues(typeof(SplineEasing)))
			{
				if (max < (int)enumValue)
					max = (int)enumValue;
			}

			// Sized max + 1 so the largest member value is a valid index, and max starts at zero
			// so the table is never empty.
			easingLookup = new EasingDoubleEquationDelegate[max + 1];
			easingLookup[(int)SplineEasing.Linear] = EasingDoubleEquations.Linear;
			easingLookup[(int)SplineEasing.QuadIn] = EasingDoubleEquations.QuadEaseIn;
			easingLookup[(int)SplineEasing.QuadOut] = EasingDoubleEquations.QuadEaseOut;
			easingLookup[(int)SplineEasing.QuadInOut] = EasingDoubleEquations.QuadEaseInOut;
			easingLookup[(int)SplineEasing.QuadOutIn] = EasingDoubleEquations.QuadEaseOutIn;
			easingLookup[(int)SplineEasing.ExpoIn] = EasingDoubleEquations.ExpoEaseIn;
			easingLookup[(int)SplineEasing.ExpoOut] = EasingDoubleEquations.ExpoEaseOut;
			easingLookup[(int)SplineEasing.ExpoInOut] = EasingDoubleEquations.ExpoEaseInOut;
			easingLookup[(int)SplineEasing.ExpoOutIn] = EasingDoubleEquations.ExpoEaseOutIn;
			easingLookup[(int)SplineEasing.CircIn] = EasingDoubleEquations.CircEaseIn;
			easingLookup[(int)SplineEasing.CircOut] = EasingDoubleEquations.CircEaseOut;
			easingLookup[(int)SplineEasing.CircInOut] = EasingDoubleEquations.CircEaseInOut;
			easingLookup[(int)SplineEasing.CircOutIn] = EasingDoubleEquations.CircEaseOutIn;
			easingLookup[(int)SplineEasing.BounceIn] = EasingDoubleEquations.BounceEaseIn;
			easingLookup[(int)SplineEasing.BounceOut] = EasingDoubleEquations.BounceEaseOut;
			easingLookup[(int)SplineEasing.BounceInOut] = EasingDoubleEquations.BounceEaseInOut;
			easingLookup[(int)SplineEasing.BounceOutIn] = EasingDoubleEquations.BounceEaseOutIn;
			easingLookup[(int)SplineEasing.BackIn] = EasingDoubleEquations.BackEaseIn;
			easingLookup[(int)SplineEasing.BackOut] = EasingDoubleEquations.BackEaseOut;
			easingLookup[(int)SplineEasing.BackInOut] = EasingDoubleEquations.BackEaseInOut;
			easingLookup[(int)SplineEasing.BackOutIn] = EasingDoubleEquations.BackEaseOutIn;
			easingLookup[(int)SplineEasing.SineIn] = EasingDoubleEquations.SineEaseIn;
			easingLookup[(int)SplineEasing.SineOut] = EasingDoubleEquations.SineEaseOut;
			easingLookup[(int)SplineEasing.SineInOut] = EasingDoubleEquations.SineEaseInOut;
			easingLookup[(int)SplineEasing.SineOutIn] = EasingDoubleEquations.SineEaseOutIn;
			easingLookup[(int)SplineEasing.CubicIn] = EasingDoubleEquations.CubicEaseIn;
			easingLookup[(int)SplineEasing.CubicOut] = EasingDoubleEquations.CubicEaseOut;
			easingLookup[(int)SplineEasing.CubicInOut] = EasingDoubleEquations.CubicEaseInOut;
			easingLookup[(int)SplineEasing.CubicOutIn] = EasingDoubleEquations.CubicEaseOutIn;
			easingLookup[(int)SplineEasing.QuartIn] = EasingDoubleEquations.QuartEaseIn;
			easingLookup[(int)SplineEasing.QuartOut] = EasingDoubleEquations.QuartEaseOut;
			easingLookup[(int)SplineEasing.QuartInOut] = EasingDoubleEquations.QuartEaseInOut;
			easingLookup[(int)SplineEasing.QuartOutIn] = EasingDoubleEquations.QuartEaseOutIn;
			easingLookup[(int)SplineEasing.QuintIn] = EasingDoubleEquations.QuintEaseIn;
			easingLookup[(int)SplineEasing.QuintOut] = EasingDoubleEquations.QuintEaseOut;
			easingLookup[(int)SplineEasing.QuintInOut] = EasingDoubleEquations.QuintEaseInOut;
			easingLookup[(int)SplineEasing.QuintOutIn] = EasingDoubleEquations.QuintEaseOutIn;
			easingLookup[(int)SplineEasing.ElasticIn] = EasingDoubleEquations.ElasticEaseIn;
			easingLookup[(int)SplineEasing.ElasticOut] = EasingDoubleEquations.ElasticEaseOut;
			easingLookup[(int)SplineEasing.ElasticInOut] = EasingDoubleEquations.ElasticEaseInOut;
			easingLookup[(int)SplineEasing.ElasticOutIn] = EasingDoubleEquations.ElasticEaseOutIn;
		}
		private double from;
		/// <summary>
		/// Holds the distance to travel, not the target: from 10 to 30 gives 20, and from 30 to 10
		/// gives -20; the equations receive (elapsed, from, change, duration) in that order.
		/// </summary>
		private double change;
		private double duration;
		private double elapsed;

		/// <summary>
		/// Changes only in Increase or SetTime; the constructors set it to the start value without
		/// evaluating the equation.
		/// </summary>
		double current;
		EasingDoubleEquationDelegate easingEquation;

		/// <summary>
		/// With a zero duration Increase never evaluates, so Current stays at _from.
		/// </summary>
		public DoubleEasing(double _from, double _to, double _duration, SplineEasing _easing)
		{
			current = _from;
			easingEquation = easingLookup[(int)_easing];
			
			from = _from;
			change = _to - _from;
			duration = _duration;
		}

		public DoubleEasing(double _from, double _to, double _duration, EasingDoubleEquationDelegate _easingEquation)
		{
			current = _from;
			easingEquation = _easingEquation;
			
			from = _from;
			change = _to - _from;
			duration = _duration;
		}

		public bool EndReached
		{
			// True at once when duration is zero or negative, since elapsed starts at zero.
			get { return elapsed >= duration; }
		}

		public double Current
		{
			get { return current; }
		}

		/// <summary>
		/// Example: from 10, to 30, duration 2, elapsed 0.5, delta 3 gives min(3.5, 2) = 2, and the
		/// equation is called with (2, 10, 20, 2).
		/// </summary>
		public void Increase(double _delta)
		{
			// A zero or negative duration leaves both elapsed and current unchanged.
			if (duration > 0)
			{
				// Only the upper bound is clamped, so a negative _delta moves time backwards.
				elapsed = Math.Min(elapsed + _delta, duration);
				current = easingEquation(elapsed, from, change, duration);
			}

		}

		/// <summary>
		/// Unlike Increase, this has no duration guard; 5 with duration 2 becomes 2, and a negative
		/// value passes through unchanged.
		/// </summary>
		public void SetTime(double _elapsed)
		{
			elapsed = Math.Min(_elapsed, duration);
			current = easingEquation(elapsed, from, change, duration);
		}
	}
}
