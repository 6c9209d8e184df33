/*
 * Builds Excel number formats from the running Excel's international settings and the .NET
 * culture: a general format, a short date format and a month-year format tagged "(f)". One lazy
 * factory computes all three on the first property read, so later changes to those settings are
 * not seen.
 */
using System;
using System.Globalization;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace Mind.Tricks.Excel.Helpers
{
    static class CellFormatHelper
    {
        private static readonly Lazy<(string general, string shortDate, string forecastDate)> _defaultFormats = new Lazy<(string, string, string)>(() =>
        {
            // The running application's settings are read; a new Application would start another,
            // hidden, spreadsheet process that is never quit.
            var excel = (Application)ExcelDnaUtil.Application;
            string generalFormat = (string)excel.International[XlApplicationInternational.xlGeneralFormatName];
            var yearCode = (string)excel.International[XlApplicationInternational.xlYearCode];
            var monthCode = (string)excel.International[XlApplicationInternational.xlMonthCode];
            var dayCode = (string)excel.International[XlApplicationInternational.xlDayCode];

            // The .NET pattern letters are swapped for Excel's localized codes; e.g. with year
            // code J, month code M and day code T, "dd.MM.yyyy" becomes "TT.MM.JJJJ".
            string shortDateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("y", yearCode).Replace("M", monthCode).Replace("d", dayCode);

            // The quoted "(f)" holds no M or y, so it survives both replacements as literal text.
            var forecastDateFormat = "MMM yyyy \"(f)\"".Replace("M", monthCode).Replace("y", yearCode);

            return (generalFormat, shortDateTimeFormat, forecastDateFormat);
        });

        public static string GeneralFormat => _defaultFormats.Value.general;
        public static string ShortDateFormat => _defaultFormats.Value.shortDate;
        public static string ForecastDateFormat => _defaultFormats.Value.forecastDate;
    }
}
