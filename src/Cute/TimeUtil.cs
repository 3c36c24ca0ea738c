using System;
using System.Globalization;

namespace Cute
{
    /// <summary>
    /// Time helpers. The absolute time follows the server's clock: every answer of the server
    /// carries its time (data_headers.servertime), and the offset to the device's clock is kept.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Server times without a zone are China Standard Time (UTC+8).
        private static readonly TimeSpan CstOffset = TimeSpan.FromHours(8);

        // Server clock minus device clock.
        private static TimeSpan _serverOffset = TimeSpan.Zero;

        /// <summary>Takes the server's unix time of an answer as the current time.</summary>
        public static void SetServerTime(long unixTime)
        {
            _serverOffset = UnixEpoch.AddSeconds(unixTime) - DateTime.UtcNow;
        }

        /// <summary>The current local time by the server's clock.</summary>
        public static DateTime GetAbsoluteTime()
        {
            return DateTime.Now + _serverOffset;
        }

        /// <summary>Unix time by the server's clock, in seconds or (isSecond false) milliseconds.</summary>
        public static long GetTimeStamp(bool isSecond)
        {
            TimeSpan span = DateTime.UtcNow + _serverOffset - UnixEpoch;
            return isSecond ? (long)span.TotalSeconds : (long)span.TotalMilliseconds;
        }

        /// <summary>Unix time in seconds by the device's own clock.</summary>
        public static long GetTimeStampFromDevice()
        {
            return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }

        /// <summary>Local time of a unix time in seconds.</summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            return UnixEpoch.AddSeconds(unixTime).ToLocalTime();
        }

        /// <summary>Local time of a unix time in microseconds.</summary>
        public static DateTime MicroTimeToFromUnixTime(long microTime)
        {
            return UnixEpoch.AddTicks(microTime * 10).ToLocalTime();
        }

        /// <summary>
        /// A server time text in China Standard Time ("yyyy-MM-dd HH:mm:ss") as the same time in
        /// UTC (kind Utc); text that is no time gives DateTime.MinValue.
        /// </summary>
        public static DateTime CstToUtc(string cstTime)
        {
            DateTime time;
            if (!DateTime.TryParse(cstTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            }
            return DateTime.SpecifyKind(time - CstOffset, DateTimeKind.Utc);
        }

        /// <summary>Seconds from one time to another.</summary>
        public static double GetElapsedTime(DateTime from, DateTime to)
        {
            return (to - from).TotalSeconds;
        }

        /// <summary>A count of seconds as "hh:mm:ss" (no less than zero).</summary>
        public static string GetTimeSpanFormBySeconds(int seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
        }
    }
}
