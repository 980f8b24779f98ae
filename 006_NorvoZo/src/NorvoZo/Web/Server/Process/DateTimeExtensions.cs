/*
 * Converts between DateTime values and millisecond counts since 1970-01-01 UTC.
 */
using System;

namespace NorvoZo.Web.Server.Process {
    internal static class DateTimeExtensions {
        public static DateTime FromUnixDateTime(this long unixTime) {
            DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // For example, 86400000 gives 1970-01-02 00:00 UTC, returned as the machine's local
            // time.
            return utcDateTime.AddMilliseconds(unixTime).ToLocalTime();
        }

        public static long ToUnixDateTime(this DateTime dateTime) {
            DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // An Unspecified kind is treated as local time, and fractional milliseconds are
            // truncated.
            return (long)(dateTime.ToUniversalTime() - utcDateTime).TotalMilliseconds;
        }
    }
}
