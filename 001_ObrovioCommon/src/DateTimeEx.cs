using System;

namespace Obrovio.Common
{
    public static class DateTimeEx
    {
        /// <summary>
        /// The same moment cut to whole seconds, keeping its Kind.
        /// </summary>
        public static DateTime TrimMilliseconds(this DateTime dt)
        {
            return new DateTime(dt.Ticks - dt.Ticks % TimeSpan.TicksPerSecond, dt.Kind);
        }

        /// <summary>
        /// The same moment cut to whole minutes, keeping its Kind.
        /// </summary>
        public static DateTime TrimSeconds(this DateTime dt)
        {
            return new DateTime(dt.Ticks - dt.Ticks % TimeSpan.TicksPerMinute, dt.Kind);
        }

        /// <summary>
        /// Converts only Utc values. Local and Unspecified are returned unchanged.
        /// </summary>
        public static DateTime GetLocalTime(this DateTime dt)
        {
            return dt.Kind == DateTimeKind.Utc ? dt.ToLocalTime() : dt;
        }
    }
}
