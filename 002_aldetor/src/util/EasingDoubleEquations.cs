/*
 * The easing curves named by SplineEasing, in double precision. Each takes the elapsed time _t, the
 * start value _b, the change _c and the duration _d, and gives the value at _t: _b at _t = 0 and
 * _b + _c at _t = _d. An OutIn curve eases out over the first half and in over the second.
 */
using System;

namespace aldetor.util
{
	/// <summary>
	/// Every function here is pure. None clamps _t to 0.._d, so values outside that range
	/// extrapolate the curve, and _d = 0 divides by zero, giving infinity or NaN rather than an
	/// exception.
	/// </summary>
	public static class EasingDoubleEquations
	{
		public static double Linear(double _t, double _b, double _c, double _d)
		{
			// Example: _t 1, _b 10, _c 20, _d 4 gives 20·1/4 + 10 = 15.
			return _c * _t / _d + _b;
		}

		/// <summary>
		/// Before _d/2, runs _out over the first half of the change at double speed. After it, runs
		/// _in from the midpoint value with time restarted at zero. Example with _b 0, _c 10, _d 2:
		/// _t 0.5 calls _out(1, 0, 5, 2), and _t 1.5 calls _in(1, 5, 5, 2).
		/// </summary>
		private static double outIn(EasingDoubleEquationDelegate _out, EasingDoubleEquationDelegate _in, double _t, double _b, double _c, double _d)
		{
			if (_t < _d / 2)
			{
				return _out(_t * 2, _b, _c / 2, _d);
			}
			return _in(_t * 2 - _d, _b + _c / 2, _c / 2, _d);
		}

		public static double QuadEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			return _c * t * t + _b;
		}

		public static double QuadEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			// t(t-2) makes the curve decelerate: at t 0.5 it gives -0.5·(-1.5) = 0.75 of _c.
			return -_c * t * (t - 2) + _b;
		}

		public static double QuadEaseInOut(double _t, double _b, double _c, double _d)
		{
			// t counts half-durations. The first half is a quadratic ease-in up to _c/2. The
			// second half mirrors it: at _t = _d, t is 1 after the shift, and -_c/2·(1·(-1)-1) =
			// _c.
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * t * t + _b;
			}
			t -= 1;
			return -_c / 2 * (t * (t - 2) - 1) + _b;
		}

		public static double QuadEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(QuadEaseOut, QuadEaseIn, _t, _b, _c, _d);
		}

		public static double ExpoEaseIn(double _t, double _b, double _c, double _d)
		{
			// 2^(10(t-1)) is 2^-10 at t 0, not 0, so _t 0 is special-cased to return exactly _b.
			// ExpoEaseOut does the same at _t == _d.
			return (_t == 0) ? _b : _c * Math.Pow(2, 10 * (_t / _d - 1)) + _b;
		}

		public static double ExpoEaseOut(double _t, double _b, double _c, double _d)
		{
			return (_t == _d) ? _b + _c : _c * (-Math.Pow(2, -10 * _t / _d) + 1) + _b;
		}

		public static double ExpoEaseInOut(double _t, double _b, double _c, double _d)
		{
			if (_t == 0)
			{
				return _b;
			}
			if (_t == _d)
			{
				return _b + _c;
			}
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * Math.Pow(2, 10 * (t - 1)) + _b;
			}
			t -= 1;
			return _c / 2 * (-Math.Pow(2, -10 * t) + 2) + _b;
		}

		public static double ExpoEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(ExpoEaseOut, ExpoEaseIn, _t, _b, _c, _d);
		}

		public static double CircEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			// The curve is 1 - sqrt(1 - t²): 0 at t 0 and 1 at t 1. Beyond _d the root's argument
			// turns negative and gives NaN.
			return -_c * (Math.Sqrt(1 - t * t) - 1) + _b;
		}

		public static double CircEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d - 1;
			return _c * Math.Sqrt(1 - t * t) + _b;
		}

		public static double CircEaseInOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return -_c / 2 * (Math.Sqrt(1 - t * t) - 1) + _b;
			}
			// t -= 2 puts the second half at -1..0, where sqrt(1 - t²) rises from 0 to 1, giving
			// _c/2 up to _c.
			t -= 2;
			return _c / 2 * (Math.Sqrt(1 - t * t) + 1) + _b;
		}

		public static double CircEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(CircEaseOut, CircEaseIn, _t, _b, _c, _d);
		}

		/// <summary>
		/// Four parabolic arcs with breaks at 1/2.75, 2/2.75 and 2.5/2.75. 7.5625 is 2.75², so the
		/// value reaches 1 at each break and dips to .75, .9375 and .984375 in between. Example at
		/// t 1: offset 0.125/2.75, 7.5625·(0.125/2.75)² = 0.015625, plus .984375 = 1.
		/// </summary>
		public static double BounceEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			if (t < (1 / 2.75))
			{
				return _c * (7.5625 * t * t) + _b;
			}
			if (t < (2 / 2.75))
			{
				t -= 1.5 / 2.75;
				return _c * (7.5625 * t * t + .75) + _b;
			}
			if (t < (2.5 / 2.75))
			{
				t -= 2.25 / 2.75;
				return _c * (7.5625 * t * t + .9375) + _b;
			}
			t -= 2.625 / 2.75;
			return _c * (7.5625 * t * t + .984375) + _b;
		}

		public static double BounceEaseIn(double _t, double _b, double _c, double _d)
		{
			// Time-reversed mirror of BounceEaseOut: at _t 0 it evaluates Out at _d, which is _c,
			// so the result is _b.
			return _c - BounceEaseOut(_d - _t, 0, _c, _d) + _b;
		}

		public static double BounceEaseInOut(double _t, double _b, double _c, double _d)
		{
			if (_t < _d / 2)
			{
				// Each half plays a whole bounce at double speed, scaled by .5. The second half is
				// lifted by _c/2 so the halves meet at _b + _c/2.
				return BounceEaseIn(_t * 2, 0, _c, _d) * .5 + _b;
			}
			return BounceEaseOut(_t * 2 - _d, 0, _c, _d) * .5 + _c * .5 + _b;
		}

		public static double BounceEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(BounceEaseOut, BounceEaseIn, _t, _b, _c, _d);
		}

		public static double BackEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			// With 1.70158 the curve first dips below _b; its lowest point, near t 0.42, is about
			// 10% of _c.
			return _c * t * t * ((1.70158 + 1) * t - 1.70158) + _b;
		}

		public static double BackEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d - 1;
			return _c * (t * t * ((1.70158 + 1) * t + 1.70158) + 1) + _b;
		}

		public static double BackEaseInOut(double _t, double _b, double _c, double _d)
		{
			// Each half spans only _c/2, so the larger s makes the dip about 20% of that half,
			// i.e. about 10% of _c, as in BackEaseIn.
			double s = 1.70158 * 1.525;
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * (t * t * ((s + 1) * t - s)) + _b;
			}
			t -= 2;
			return _c / 2 * (t * t * ((s + 1) * t + s) + 2) + _b;
		}

		public static double BackEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(BackEaseOut, BackEaseIn, _t, _b, _c, _d);
		}

		public static double SineEaseIn(double _t, double _b, double _c, double _d)
		{
			// At _t 0, cos is 1 and the result is _b; at _t = _d, cos(π/2) is 0 and the result is
			// _b + _c.
			return -_c * Math.Cos(_t / _d * (Math.PI / 2)) + _c + _b;
		}

		public static double SineEaseOut(double _t, double _b, double _c, double _d)
		{
			return _c * Math.Sin(_t / _d * (Math.PI / 2)) + _b;
		}

		public static double SineEaseInOut(double _t, double _b, double _c, double _d)
		{
			// A half cosine over the whole duration: at _t = _d/2, cos(π/2) is 0, giving _b +
			// _c/2.
			return -_c / 2 * (Math.Cos(Math.PI * _t / _d) - 1) + _b;
		}

		public static double SineEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(SineEaseOut, SineEaseIn, _t, _b, _c, _d);
		}

		public static double CubicEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			return _c * t * t * t + _b;
		}

		public static double CubicEaseOut(double _t, double _b, double _c, double _d)
		{
			// t runs from -1 to 0, so t³ + 1 rises from 0 to 1, fastest at the start.
			double t = _t / _d - 1;
			return _c * (t * t * t + 1) + _b;
		}

		public static double CubicEaseInOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * t * t * t + _b;
			}
			t -= 2;
			return _c / 2 * (t * t * t + 2) + _b;
		}

		public static double CubicEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(CubicEaseOut, CubicEaseIn, _t, _b, _c, _d);
		}

		public static double QuartEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			return _c * t * t * t * t + _b;
		}

		public static double QuartEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d - 1;
			// t⁴ stays positive for negative t, so the sign is flipped here, unlike the odd powers
			// in the Cubic and Quint versions.
			return -_c * (t * t * t * t - 1) + _b;
		}

		public static double QuartEaseInOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * t * t * t * t + _b;
			}
			t -= 2;
			return -_c / 2 * (t * t * t * t - 2) + _b;
		}

		public static double QuartEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(QuartEaseOut, QuartEaseIn, _t, _b, _c, _d);
		}

		public static double QuintEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			return _c * t * t * t * t * t + _b;
		}

		public static double QuintEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d - 1;
			return _c * (t * t * t * t * t + 1) + _b;
		}

		public static double QuintEaseInOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / (_d / 2);
			if (t < 1)
			{
				return _c / 2 * t * t * t * t * t + _b;
			}
			t -= 2;
			return _c / 2 * (t * t * t * t * t + 2) + _b;
		}

		public static double QuintEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(QuintEaseOut, QuintEaseIn, _t, _b, _c, _d);
		}

		public static double ElasticEaseIn(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			if (t == 1)
			{
				return _b + _c;
			}
			if (t == 0)
			{
				return _b;
			}
			// The period is 0.3 of the duration, about 3.3 swings. s = p/4 shifts the sine so that
			// at the end (t 0 after the shift) its argument is -π/2: sin is -1 and the amplitude
			// 2^0 is 1, giving _b + _c. The checks on t == 1 and t == 0 return exact end values.
			double p = _d * .3;
			double s = p / 4;
			t -= 1;
			return -(_c * Math.Pow(2, 10 * t) * Math.Sin((t * _d - s) * (2 * Math.PI) / p)) + _b;
		}

		public static double ElasticEaseOut(double _t, double _b, double _c, double _d)
		{
			double t = _t / _d;
			if (t == 1)
			{
				return _b + _c;
			}
			if (t == 0)
			{
				return _b;
			}
			double p = _d * .3;
			double s = p / 4;
			// At t near 0, 2^0·sin(-π/2) is -1, so the result starts near _b. The swings decay as
			// 2^(-10t) around _b + _c.
			return (_c * Math.Pow(2, -10 * t) * Math.Sin((t * _d - s) * (2 * Math.PI) / p) + _c + _b);
		}

		public static double ElasticEaseInOut(double _t, double _b, double _c, double _d)
		{
			// t counts half-durations (0..2), so t == 2 is the end. The period is 0.45 of _d,
			// longer than in the one-sided versions.
			double t = _t / (_d / 2);
			if (t == 2)
			{
				return _b + _c;
			}
			if (t == 0)
			{
				return _b;
			}
			double p = _d * (.3 * 1.5);
			double s = p / 4;
			if (t < 1)
			{
				t -= 1;
				return -.5 * (_c * Math.Pow(2, 10 * t) * Math.Sin((t * _d - s) * (2 * Math.PI) / p)) + _b;
			}
			t -= 1;
			return _c * Math.Pow(2, -10 * t) * Math.Sin((t * _d - s) * (2 * Math.PI) / p) * .5 + _c + _b;
		}

		public static double ElasticEaseOutIn(double _t, double _b, double _c, double _d)
		{
			return outIn(ElasticEaseOut, ElasticEaseIn, _t, _b, _c, _d);
		}
	}
}
