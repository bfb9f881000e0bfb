using System;

namespace FenbeDor.IVUS.Client
{
    public class DateTimeCore
    {
        /// <summary>
        /// Counts whole seconds from 1970-01-01 UTC using the UTC clock reading, and Convert.ToInt32
        /// rounds to the nearest second.
        /// </summary>
        public static int GetTimeStamp()
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt32(ts.TotalSeconds);
        }

        public static DateTime GetDateTimeByTimeStamp(long timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            // Seconds (up to 10 digits) are taken times 10^7 as 100 ns ticks; a longer value is
            // right-padded to 17 places, so 13-digit milliseconds read as ticks too.
            long lTime = timeStamp < 10000000000 ? timeStamp * TimeSpan.TicksPerSecond : long.Parse(timeStamp.ToString().PadRight(17, '0'));

            TimeSpan toNow = new TimeSpan(lTime);

            return dtStart.Add(toNow);
        }

        /// <summary>
        /// Any value not Monday to Saturday falls through to the Sunday label.
        /// </summary>
        public static string GetWeek(DayOfWeek day)
        {
            if (day == DayOfWeek.Monday)
            {
                return "周一";
            }
            else if (day == DayOfWeek.Tuesday)
            {
                return "周二";
            }
            else if (day == DayOfWeek.Wednesday)
            {
                return "周三";
            }
            else if (day == DayOfWeek.Thursday)
            {
                return "周四";
            }
            else if (day == DayOfWeek.Friday)
            {
                return "周五";
            }
            else if (day == DayOfWeek.Saturday)
            {
                return "周六";
            }
            return "周日";
        }
    }
}
