/*
 * The easing curves named by SplineEasing, in double precision. Each takes the elapsed time t, the
 * start value b, the change c and the duration d, and gives the value at t: b at t = 0 and b + c
 * at t = d. An OutIn curve eases out over the first half and in over the second.
 */
using System;

namespace aldetor.util
{
	public static class EasingDoubleEquations
	{
		public static double Linear(double t, double b, double c, double d)
		{
			return c * t / d + b;
		}

		private static double outIn(EasingDoubleEquationDelegate _out, EasingDoubleEquationDelegate _in, double t, double b, double c, double d)
		{
			if (t < d / 2)
			{
				return _out(t * 2, b, c / 2, d);
			}
			return _in(t * 2 - d, b + c / 2, c / 2, d);
		}

		public static double QuadEaseIn(double t, double b, double c, double d)
		{
			return c * (t /= d) * t + b;
		}

		public static double QuadEaseOut(double t, double b, double c, double d)
		{
			return -c * (t /= d) * (t - 2) + b;
		}

		public static double QuadEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) < 1)
			{
				return c / 2 * t * t + b;
			}
			return -c / 2 * ((--t) * (t - 2) - 1) + b;
		}

		public static double QuadEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(QuadEaseOut, QuadEaseIn, t, b, c, d);
		}

		public static double ExpoEaseIn(double t, double b, double c, double d)
		{
			return (t == 0) ? b : c * Math.Pow(2, 10 * (t / d - 1)) + b;
		}

		public static double ExpoEaseOut(double t, double b, double c, double d)
		{
			return (t == d) ? b + c : c * (-Math.Pow(2, -10 * t / d) + 1) + b;
		}

		public static double ExpoEaseInOut(double t, double b, double c, double d)
		{
			if (t == 0)
			{
				return b;
			}
			if (t == d)
			{
				return b + c;
			}
			if ((t /= d / 2) < 1)
			{
				return c / 2 * Math.Pow(2, 10 * (t - 1)) + b;
			}
			return c / 2 * (-Math.Pow(2, -10 * --t) + 2) + b;
		}

		public static double ExpoEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(ExpoEaseOut, ExpoEaseIn, t, b, c, d);
		}

		public static double CircEaseIn(double t, double b, double c, double d)
		{
			return -c * (Math.Sqrt(1 - (t /= d) * t) - 1) + b;
		}

		public static double CircEaseOut(double t, double b, double c, double d)
		{
			return c * Math.Sqrt(1 - (t = t / d - 1) * t) + b;
		}

		public static double CircEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) < 1)
			{
				return -c / 2 * (Math.Sqrt(1 - t * t) - 1) + b;
			}
			return c / 2 * (Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
		}

		public static double CircEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(CircEaseOut, CircEaseIn, t, b, c, d);
		}

		public static double BounceEaseOut(double t, double b, double c, double d)
		{
			if ((t /= d) < (1 / 2.75))
			{
				return c * (7.5625 * t * t) + b;
			}
			if (t < (2 / 2.75))
			{
				return c * (7.5625 * (t -= (1.5 / 2.75)) * t + .75) + b;
			}
			if (t < (2.5 / 2.75))
			{
				return c * (7.5625 * (t -= (2.25 / 2.75)) * t + .9375) + b;
			}
			return c * (7.5625 * (t -= (2.625 / 2.75)) * t + .984375) + b;
		}

		public static double BounceEaseIn(double t, double b, double c, double d)
		{
			return c - BounceEaseOut(d - t, 0, c, d) + b;
		}

		public static double BounceEaseInOut(double t, double b, double c, double d)
		{
			if (t < d / 2)
			{
				return BounceEaseIn(t * 2, 0, c, d) * .5 + b;
			}
			return BounceEaseOut(t * 2 - d, 0, c, d) * .5 + c * .5 + b;
		}

		public static double BounceEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(BounceEaseOut, BounceEaseIn, t, b, c, d);
		}

		public static double BackEaseIn(double t, double b, double c, double d)
		{
			return c * (t /= d) * t * ((1.70158 + 1) * t - 1.70158) + b;
		}

		public static double BackEaseOut(double t, double b, double c, double d)
		{
			return c * ((t = t / d - 1) * t * ((1.70158 + 1) * t + 1.70158) + 1) + b;
		}

		public static double BackEaseInOut(double t, double b, double c, double d)
		{
			double s = 1.70158 * 1.525;
			if ((t /= d / 2) < 1)
			{
				return c / 2 * (t * t * ((s + 1) * t - s)) + b;
			}
			return c / 2 * ((t -= 2) * t * ((s + 1) * t + s) + 2) + b;
		}

		public static double BackEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(BackEaseOut, BackEaseIn, t, b, c, d);
		}

		public static double SineEaseIn(double t, double b, double c, double d)
		{
			return -c * Math.Cos(t / d * (Math.PI / 2)) + c + b;
		}

		public static double SineEaseOut(double t, double b, double c, double d)
		{
			return c * Math.Sin(t / d * (Math.PI / 2)) + b;
		}

		public static double SineEaseInOut(double t, double b, double c, double d)
		{
			return -c / 2 * (Math.Cos(Math.PI * t / d) - 1) + b;
		}

		public static double SineEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(SineEaseOut, SineEaseIn, t, b, c, d);
		}

		public static double CubicEaseIn(double t, double b, double c, double d)
		{
			return c * (t /= d) * t * t + b;
		}

		public static double CubicEaseOut(double t, double b, double c, double d)
		{
			return c * ((t = t / d - 1) * t * t + 1) + b;
		}

		public static double CubicEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) < 1)
			{
				return c / 2 * t * t * t + b;
			}
			return c / 2 * ((t -= 2) * t * t + 2) + b;
		}

		public static double CubicEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(CubicEaseOut, CubicEaseIn, t, b, c, d);
		}

		public static double QuartEaseIn(double t, double b, double c, double d)
		{
			return c * (t /= d) * t * t * t + b;
		}

		public static double QuartEaseOut(double t, double b, double c, double d)
		{
			return -c * ((t = t / d - 1) * t * t * t - 1) + b;
		}

		public static double QuartEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) < 1)
			{
				return c / 2 * t * t * t * t + b;
			}
			return -c / 2 * ((t -= 2) * t * t * t - 2) + b;
		}

		public static double QuartEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(QuartEaseOut, QuartEaseIn, t, b, c, d);
		}

		public static double QuintEaseIn(double t, double b, double c, double d)
		{
			return c * (t /= d) * t * t * t * t + b;
		}

		public static double QuintEaseOut(double t, double b, double c, double d)
		{
			return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
		}

		public static double QuintEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) < 1)
			{
				return c / 2 * t * t * t * t * t + b;
			}
			return c / 2 * ((t -= 2) * t * t * t * t + 2) + b;
		}

		public static double QuintEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(QuintEaseOut, QuintEaseIn, t, b, c, d);
		}

		public static double ElasticEaseIn(double t, double b, double c, double d)
		{
			if ((t /= d) == 1)
			{
				return b + c;
			}
			if (t == 0)
			{
				return b;
			}
			double p = d * .3;
			double s = p / 4;
			return -(c * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
		}

		public static double ElasticEaseOut(double t, double b, double c, double d)
		{
			if ((t /= d) == 1)
			{
				return b + c;
			}
			if (t == 0)
			{
				return b;
			}
			double p = d * .3;
			double s = p / 4;
			return (c * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b);
		}

		public static double ElasticEaseInOut(double t, double b, double c, double d)
		{
			if ((t /= d / 2) == 2)
			{
				return b + c;
			}
			if (t == 0)
			{
				return b;
			}
			double p = d * (.3 * 1.5);
			double s = p / 4;
			if (t < 1)
			{
				return -.5 * (c * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
			}
			return c * Math.Pow(2, -10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p) * .5 + c + b;
		}

		public static double ElasticEaseOutIn(double t, double b, double c, double d)
		{
			return outIn(ElasticEaseOut, ElasticEaseIn, t, b, c, d);
		}
	}
}
