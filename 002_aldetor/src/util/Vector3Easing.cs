/*
 * Eases a Vector3 by running three separate ValueEasing instances, one per axis, all built with
 * the same duration and curve. Callers advance time through Increase, which steps every axis and
 * then rebuilds the combined vector; before the first Increase, Current is the start value.
 */
using UnityEngine;

namespace aldetor.util {
    /// <summary>
    /// Represents a 3D value (Vector3) easing from A to B. Returns the current value in Current.
    /// You have to increase the time by calling Increase(), e.g. Update(). You can check
    /// if the animation is complete by checking EndReached.
    /// </summary>
	public class Vector3Easing {
		ValueEasing x;
		ValueEasing y;
		ValueEasing z;
		Vector3 current;

		public Vector3Easing (Vector3 _from, Vector3 _to, float _duration, SplineEasing _easing) {
			x = new ValueEasing(_from.x, _to.x, _duration, _easing);
			y = new ValueEasing(_from.y, _to.y, _duration, _easing);
			z = new ValueEasing(_from.z, _to.z, _duration, _easing);
			current = _from;
		}

		public Vector3Easing (Vector3 _from, Vector3 _to, float _duration, EasingEquationDelegate _easingEquation) {
			x = new ValueEasing(_from.x, _to.x, _duration, _easingEquation);
			y = new ValueEasing(_from.y, _to.y, _duration, _easingEquation);
			z = new ValueEasing(_from.z, _to.z, _duration, _easingEquation);
			current = _from;
		}

		public Vector3 Current {
			get {
				return current;
			}
		}

		public bool EndReached {
			get {
				// Only x is checked, because all three axes get the same duration and the same
				// deltas.
				return x.EndReached;
			}
		}

        public void Increase(float _delta) {
			x.Increase(_delta);
			y.Increase(_delta);
			z.Increase(_delta);
			// Current is rebuilt only here, so reading it never advances time.
			current = new Vector3(x.Current, y.Current, z.Current);
		}

	}

}
