/*
 * Moves a float from a start value to an end value over a duration, using Unity's Mathf and an
 * easing equation looked up by SplineEasing or passed in. Increase steps time forward and SetTime
 * sets it outright; both clamp time to the duration and store the equation's result as Current.
 * With a zero duration, Current is the end value from construction on.
 */
using UnityEngine;

namespace aldetor.util
{
	public class ValueEasing
	{
		/// <summary>
		/// Shared static table, indexed by (int)SplineEasing; any value above the largest member or
		/// below zero throws IndexOutOfRangeException when a constructor indexes it.
		/// </summary>
		private static EasingEquationDelegate[] easingLookup;
		static ValueEasing()
		{
			int max = 0;

			foreach (SplineEasing enumValue in System.Enum.GetValues(typeof(SplineEasing)))
			{
				if (max < (int)enumValue)
					max = (int)enumValue;
			}

			// One slot per integer from 0 through the largest member value, so the largest member
			// is a valid index.
			easingLookup = new EasingEquationDelegate[max + 1];
			easingLookup[(int)SplineEasing.Linear] = EasingEquations.Linear;
			easingLookup[(int)SplineEasing.QuadIn] = EasingEquations.QuadEaseIn;
			easingLookup[(int)SplineEasing.QuadOut] = EasingEquations.QuadEaseOut;
			easingLookup[(int)SplineEasing.QuadInOut] = EasingEquations.QuadEaseInOut;
			easingLookup[(int)SplineEasing.QuadOutIn] = EasingEquations.QuadEaseOutIn;
			easingLookup[(int)SplineEasing.ExpoIn] = EasingEquations.ExpoEaseIn;
			easingLookup[(int)SplineEasing.ExpoOut] = EasingEquations.ExpoEaseOut;
			easingLookup[(int)SplineEasing.ExpoInOut] = EasingEquations.ExpoEaseInOut;
			easingLookup[(int)SplineEasing.ExpoOutIn] = EasingEquations.ExpoEaseOutIn;
			easingLookup[(int)SplineEasing.CircIn] = EasingEquations.CircEaseIn;
			easingLookup[(int)SplineEasing.CircOut] = EasingEquations.CircEaseOut;
			easingLookup[(int)SplineEasing.CircInOut] = EasingEquations.CircEaseInOut;
			easingLookup[(int)SplineEasing.CircOutIn] = EasingEquations.CircEaseOutIn;
			easingLookup[(int)SplineEasing.BounceIn] = EasingEquations.BounceEaseIn;
			easingLookup[(int)SplineEasing.BounceOut] = EasingEquations.BounceEaseOut;
			easingLookup[(int)SplineEasing.BounceInOut] = EasingEquations.BounceEaseInOut;
			easingLookup[(int)SplineEasing.BounceOutIn] = EasingEquations.BounceEaseOutIn;
			easingLookup[(int)SplineEasing.BackIn] = EasingEquations.BackEaseIn;
			easingLookup[(int)SplineEasing.BackOut] = EasingEquations.BackEaseOut;
			easingLookup[(int)SplineEasing.BackInOut] = EasingEquations.BackEaseInOut;
			easingLookup[(int)SplineEasing.BackOutIn] = EasingEquations.BackEaseOutIn;
			easingLookup[(int)SplineEasing.SineIn] = EasingEquations.SineEaseIn;
			easingLookup[(int)SplineEasing.SineOut] = EasingEquations.SineEaseOut;
			easingLookup[(int)SplineEasing.SineInOut] = EasingEquations.SineEaseInOut;
			easingLookup[(int)SplineEasing.SineOutIn] = EasingEquations.SineEaseOutIn;
			easingLookup[(int)SplineEasing.CubicIn] = EasingEquations.CubicEaseIn;
			easingLookup[(int)SplineEasing.CubicOut] = EasingEquations.CubicEaseOut;
			easingLookup[(int)SplineEasing.CubicInOut] = EasingEquations.CubicEaseInOut;
			easingLookup[(int)SplineEasing.CubicOutIn] = EasingEquations.CubicEaseOutIn;
			easingLookup[(int)SplineEasing.QuartIn] = EasingEquations.QuartEaseIn;
			easingLookup[(int)SplineEasing.QuartOut] = EasingEquations.QuartEaseOut;
			easingLookup[(int)SplineEasing.QuartInOut] = EasingEquations.QuartEaseInOut;
			easingLookup[(int)SplineEasing.QuartOutIn] = EasingEquations.QuartEaseOutIn;
			easingLookup[(int)SplineEasing.QuintIn] = EasingEquations.QuintEaseIn;
			easingLookup[(int)SplineEasing.QuintOut] = EasingEquations.QuintEaseOut;
			easingLookup[(int)SplineEasing.QuintInOut] = EasingEquations.QuintEaseInOut;
			easingLookup[(int)SplineEasing.QuintOutIn] = EasingEquations.QuintEaseOutIn;
			easingLookup[(int)SplineEasing.ElasticIn] = EasingEquations.ElasticEaseIn;
			easingLookup[(int)SplineEasing.ElasticOut] = EasingEquations.ElasticEaseOut;
			easingLookup[(int)SplineEasing.ElasticInOut] = EasingEquations.ElasticEaseInOut;
			easingLookup[(int)SplineEasing.ElasticOutIn] = EasingEquations.ElasticEaseOutIn;
		}

		float from;
		/// <summary>
		/// End value minus start value; e.g. from 1 to 4 is 3, which the equations take as their
		/// third argument.
		/// </summary>
		float change;
		float duration;
		float elapsed;

		/// <summary>
		/// Cached; only the constructors, Increase and SetTime write it.
		/// </summary>
		float current;
		EasingEquationDelegate easingEquation;

		/// <summary>
		/// The equation is not evaluated here, so Current starts at _from unless the duration is
		/// zero.
		/// </summary>
		public ValueEasing(float _from, float _to, float _duration, SplineEasing _easing)
		{
			current = _from;
			easingEquation = easingLookup[(int)_easing];
			
			from = _from;
			change = _to - _from;
			duration = _duration;

			// Increase skips zero durations, so without this Current would never reach _to;
			// EndReached is also already true.
			if (_duration == 0)
				current = _to;
		}

		public ValueEasing(float _from, float _to, float _duration, EasingEquationDelegate _easingEquation)
		{
			current = _from;
			easingEquation = _easingEquation;
			
			from = _from;
			change = _to - _from;
			duration = _duration;

			if (_duration == 0)
				current = _to;
		}

		public bool EndReached
		{
			// Elapsed starts at zero, so a zero or negative duration counts as finished
			// immediately.
			get { return elapsed >= duration; }
		}

		public float Current
		{
			get { return current; }
		}

		/// <summary>
		/// Example: from 1, to 4, duration 1, elapsed 0.25, delta 0.5 gives elapsed 0.75 and a call
		/// with (0.75, 1, 3, 1).
		/// </summary>
		public void Increase(float _delta)
		{
			// Guards the zero-duration case that the constructor already resolved to _to.
			if (duration > 0)
			{
				// Mathf.Min caps elapsed at duration, so overshooting deltas end exactly at the
				// duration; negative deltas are not clamped.
				elapsed = Mathf.Min(elapsed + _delta, duration);
				current = easingEquation(elapsed, from, change, duration);
			}
				
		}

		/// <summary>
		/// Evaluates even when duration is zero, passing (0, from, change, 0) to the equation for a
		/// zero or larger _elapsed.
		/// </summary>
		public void SetTime(float _elapsed)
		{
			elapsed = Mathf.Min(_elapsed, duration);
			current = easingEquation(elapsed, from, change, duration);
		}
	}
}
