/*
 * Turns numbers and time spans into the short English texts of the game's labels: large numbers
 * with a suffix per thousand ("1.23K", "45.6M"), cut off rather than rounded up so a label never
 * shows more than there is; time spans as "1h 05m" or as a clock "01:05:00".
 */
using System;
using System.Globalization;

namespace aldetor.util
{
    public static class NumberFormatUtil
    {
        private static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

        /// <summary>
        /// Three significant digits: "2.5", "12.3", "999", "1.23K", "12.3M".
        /// </summary>
        public static string DoubleToFormatedString(this double _value)
        {
            return DoubleToFormatedString(_value, true);
        }

        /// <summary>
        /// As DoubleToFormatedString(_value), but a number below one thousand loses its fraction when
        /// _withFraction is false ("12" rather than "12.5"), as on the small labels of costs, incomes
        /// and the flying credit texts.
        /// </summary>
        public static string DoubleToFormatedString(this double _value, bool _withFraction)
        {
            if (!_withFraction && Math.Abs(_value) < 1000)
            {
                return format(_value, 0);
            }
            return format(_value, -1);
        }

        /// <summary>
        /// Always _precision decimals: 3.33 with 1 gives "3.3", 0 gives "0.0", 1234 gives "1.2K".
        /// </summary>
        public static string DoubleToFormatedStringWithPrecision(this double _value, int _precision)
        {
            return format(_value, _precision);
        }

        /// <summary>
        /// The two largest units: "2d 03h", "1h 05m", "4m 30s", "30s".
        /// </summary>
        public static string TimespanToShortFormatedString(this TimeSpan _time)
        {
            if (_time.Days > 0)
            {
                return _time.Days + "d " + _time.Hours.ToString("00") + "h";
            }
            if (_time.Hours > 0)
            {
                return _time.Hours + "h " + _time.Minutes.ToString("00") + "m";
            }
            if (_time.Minutes > 0)
            {
                return _time.Minutes + "m " + _time.Seconds.ToString("00") + "s";
            }
            return _time.Seconds + "s";
        }

        /// <summary>
        /// Hours, minutes and seconds as a clock: "01:05:00"; whole days count as hours ("26:00:00").
        /// </summary>
        public static string TimespanToLongFormatedString(this TimeSpan _time)
        {
            return ((int)_time.TotalHours).ToString("00") + ":" + _time.Minutes.ToString("00") + ":" + _time.Seconds.ToString("00");
        }

        /// <summary>
        /// _decimals below zero: three significant digits, trailing zeros dropped.
        /// </summary>
        private static string format(double _value, int _decimals)
        {
            double abs = Math.Abs(_value);
            int tier = 0;
            while (abs >= 1000 && tier < suffixes.Length - 1)
            {
                abs /= 1000;
                tier++;
            }

            string pattern;
            int decimals = _decimals;
            if (decimals < 0)
            {
                decimals = abs < 10 ? 2 : (abs < 100 ? 1 : 0);
                pattern = decimals > 0 ? "0." + new string('#', decimals) : "0";
            }
            else
            {
                pattern = "F" + decimals;
            }

            // the small epsilon keeps 1.23 (stored as 1.2299999...) from being cut to 1.22
            double factor = Math.Pow(10, decimals);
            double cut = Math.Floor(abs * factor + 1e-9) / factor;

            string sign = (_value < 0 && cut > 0) ? "-" : "";
            return sign + cut.ToString(pattern, CultureInfo.InvariantCulture) + suffixes[tier];
        }
    }
}
