using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.Script.Serialization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    static class DateTimeExtensions
    {
        /// <summary>
        /// Not an extension method. The input is milliseconds since 1970-01-01 UTC and the result
        /// is local time, e.g. 86400000 gives 2 Jan 1970 00:00 UTC shifted to the server's zone.
        /// </summary>
        public static DateTime FromUnixDateTime(double unixTime)
        {
            var sTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var lTime = sTime.AddMilliseconds(unixTime);
            lTime = lTime.ToLocalTime();

            return lTime;
        }

        public static double ToUnixDateTime(this DateTime dateTime)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A DateTime of Unspecified kind is treated as local here, so the caller's Kind
            // decides the offset.
            var UTCDateTime = dateTime.ToUniversalTime();

            var timeSpan = UTCDateTime - origin;
            // The result keeps fractional milliseconds and is negative for dates before 1970.
            double unixTime = timeSpan.TotalMilliseconds;

            return unixTime;
        }
    }

    static class SizeExtensions
    {
        public static Dictionary<string, object> Serialize(this Size size)
        {
            // Keys are lowercase so the JSON matches the field names the web client reads.
            return new Dictionary<string, object>
                {
                    { "height", size.Height },
                    { "width", size.Width }
                };
        }
    }

    static class PointExtensions
    {
        public static Dictionary<string, object> Serialize(this Point pt)
        {
            return new Dictionary<string, object>
            {
                { "x", pt.X },
                { "y", pt.Y }
            };
        }
    }

    static class RectangleExtensions
    {
        /// <summary>
        /// Unlike Size and Point, this nests the values under location and size objects.
        /// </summary>
        public static object Serialize(this Rectangle rect)
        {
            return new
                {
                    location = new 
                    { 
                        x = rect.X, 
                        y = rect.Y 
                    },
                    size = new
                    {
                        width = rect.Width,
                        height = rect.Height
                    }
                };
        }
    }
}
