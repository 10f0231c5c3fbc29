/*
 * Converts between DateTime and unix time (whole seconds since 1970-01-01 UTC), the form in which
 * the transactions and the save state keep their timestamps.
 */
using System;

namespace aldetor.util
{
    public static class TimeUtil
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int ToUnixtime(this DateTime _time)
        {
            return (int)((_time.Ticks - epoch.Ticks) / TimeSpan.TicksPerSecond);
        }

        public static DateTime FromUnixtime(int _time)
        {
            return epoch.AddSeconds(_time);
        }
    }
}
