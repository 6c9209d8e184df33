/*
 * Date helpers for Excel cell values. A fixed date marks an empty cell. A valid date is that
 * marker or falls in an inclusive range. Both overloads move a date to midnight on the last day of
 * its month.
 */
using System;

namespace Mind.Tricks.Excel.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        /// Built from a DateTime of unspecified kind, so the implicit conversion applies the local
        /// offset at type load. DateTimeOffset equality then compares the UTC instant.
        /// </summary>
        public static readonly DateTimeOffset EmptyDateFieldExcelRepresentation = new DateTime(1899, 12, 30);

        public static readonly DateTimeOffset MinDateFieldExcelRepresentation = new DateTime(1959, 12, 31);
        public static readonly DateTimeOffset MaxDateFieldExcelRepresentation = new DateTime(2099, 12, 31);

        public static bool IsExcelDateEmpty(this DateTimeOffset cellDateTime)
        {
            return cellDateTime == EmptyDateFieldExcelRepresentation;
        }

        public static bool IsExcelDateValid(this DateTimeOffset cellDateTime)
        {
            // && binds tighter than ||, so the empty marker passes even though it lies before the
            // minimum. Both range bounds are inclusive.
            return cellDateTime.IsExcelDateEmpty() || 
                   cellDateTime >= MinDateFieldExcelRepresentation && cellDateTime <= MaxDateFieldExcelRepresentation;
        }

        public static DateTime TruncateToMonthEnd(this DateTime date)
        {
            var daysThisMonth = DateTime.DaysInMonth(date.Year, date.Month);
            return new DateTime(date.Year, date.Month, daysThisMonth, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTimeOffset TruncateToMonthEnd(this DateTimeOffset date)
        {
            // Uses the clock time at the value's own offset, so the month is not shifted by a UTC
            // conversion. The result always carries offset zero.
            var dateTime = date.DateTime;
            var daysThisMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            return new DateTimeOffset(new DateTime(dateTime.Year, dateTime.Month, daysThisMonth, 0, 0, 0, DateTimeKind.Utc));
        }
    }
}
