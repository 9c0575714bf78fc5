/*
 * Extension helpers that convert DateTime to and from Unix-epoch milliseconds, TimeSpan to and
 * from milliseconds or whole minutes, and colors between a decimal integer string and a #RRGGBB
 * hex string.
 */
using System;
using UniversalInfrastructure;

namespace OnlinePortalInfrastructure
{
    public static class UnixConvert
    {
        public static long ToUnixDateTime(this DateTime dateTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ToUniversalTime treats an Unspecified kind as local, and the cast drops fractional
            // milliseconds.
            var diff = (dateTime.ToUniversalTime() - epoch).TotalMilliseconds;
            return (long) diff;
        }

        public static DateTime FromUnixDateTime(this long unixDateTime)
        {
            // Zero is a sentinel for unset, so the epoch itself cannot round-trip.
            if (unixDateTime == 0)
                return DateTime.MinValue;

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var diff = TimeSpan.FromMilliseconds(unixDateTime);
            return epoch.Add(diff).ToLocalTime();
        }

        public static long ToUnixTimeSpan(this TimeSpan timeSpan)
        {
            return (long) timeSpan.TotalMilliseconds;
        }

        public static TimeSpan FromUnixTimeSpan(this long unixTimeSpan)
        {
            return TimeSpan.FromMilliseconds(unixTimeSpan);
        }

        public static long ToMinuteTimeSpan(this TimeSpan timeSpan)
        {
            // Truncates toward zero, so 119 seconds yields 1.
            return (long)timeSpan.TotalMinutes;
        }

        public static TimeSpan FromMinute2TimeSpan(this long minTimeSpan)
        {
            return TimeSpan.FromMinutes(minTimeSpan);
        }

        public static string ToHexColor(string color)
        {
            // Parses the string as decimal and defaults to 0xff0000; "255" becomes "#0000FF" after
            // padding to six digits.
            var iColor = !string.IsNullOrEmpty(color) ? int.Parse(color) : 0xff0000;
            return "#" + string.Format("{0:X}", iColor).PadLeft(6, '0');
        }

        public static string FromHexColor(this string color)
        {
            var hexColor = color?.Replace("#", "") ?? string.Empty;
            if (String.IsNullOrEmpty(hexColor))
                return "16711680";

            return $"{int.Parse(hexColor, System.Globalization.NumberStyles.HexNumber)}";
        }
    }
}
