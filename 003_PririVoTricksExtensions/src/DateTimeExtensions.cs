using System;

namespace PririVo.Tricks.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Seconds in a full day; the end of day is one second short of it, 23:59:59 and not the
        /// next midnight.
        /// </summary>
        private const int SecondsInDay = 86400;

        public static DateTime GetEndOfDay(this DateTime date)
        {
            return date.Date.Add(TimeSpan.FromSeconds(SecondsInDay - 1));
        }

        public static DateTimeOffset GetEndOfDay(this DateTimeOffset date)
        {
            // Keeps the original offset; the end of day is local to that offset, not UTC.
            return new DateTimeOffset(date.Date.Add(TimeSpan.FromSeconds(SecondsInDay - 1)), date.Offset);
        }

        /// <summary>
        /// Determines whether date is in future (ie. time from this date to tomorrow till 00:00 hours, is considered as future date)
        /// </summary>
        public static bool IsFutureDate(this DateTime date)
        {
            // Unspecified kinds are read as UTC so ToUniversalTime does not shift them as local
            // time; any time today, through 23:59:59 UTC, is not future.
            return (date.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date).ToUniversalTime() > DateTime.UtcNow.GetEndOfDay();
        }
    }
}
