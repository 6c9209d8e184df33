/*
 * Checks the history, conversion, exchange-average and index worksheet functions in the workbook
 * shared by the StandIn collection. Each test puts a formula into an anchor cell with Calculate,
 * which recalculates and returns what that cell shows, then reads the cells the result spilled
 * into with Show. Tests share one workbook, so each formula gets its own block of cells to keep
 * results from overlapping. The trailing string arguments name the columns, either one per
 * argument or joined with semicolons, and the first named column heads the anchor cell.
 */
using System;
using System.Linq;
using ExcelDna.Integration;
using Mind.Tricks.Excel.Helpers;
using Xunit;
using static Tests.StandIn;

namespace Tests.AddIn
{
    /// <summary>
    /// Joining the StandIn collection gives this class the single fixture instance, which starts
    /// the server, loads the add-in and signs in before the first test runs; the assembly turns off
    /// parallel runs, so tests here never race on the shared workbook or session.
    /// </summary>
    [Collection(nameof(StandIn))]
    public class HistoryFunctionsTests
    {
        [Fact]
        public void GetPriceHistoryCarriesPricesForwardOverWeekdays()
        {
            // With CarryForward, the range 2024-02-01 to 2024-02-06 gives one row per weekday, so
            // 3 and 4 February are skipped and D6 stays empty after the four rows.
            Assert.Equal("Date", Calculate("D1", "=GetPriceHistory(\"MB-CO-0005\",\"\",\"2024-02-01\",\"2024-02-06\",\"CarryForward\",\"V\",\"A\",\"\",\"\",\"Date\",\"AssessmentDate\",\"Mid\")"));
            Assert.Equal(new[] { "2024-02-01", "2024-02-02", "2024-02-05", "2024-02-06", "" }, new[] { "D2", "D3", "D4", "D5", "D6" }.Select(Show));
            // The row for 2024-02-06 shows the assessment date 2024-02-02, so that day's price was
            // carried forward from the last assessed day.
            Assert.Equal("2024-02-02", Show("E5"));
            // The AssessmentDate column is expected in short-date format and the Mid column in
            // general format.
            Assert.Equal((CellFormatHelper.ShortDateFormat, CellFormatHelper.GeneralFormat), (ExcelHost.GetFormat("E5"), ExcelHost.GetFormat("F5")));
            Assert.Equal("14.7", Show("F5"));

            // With Null fill and the D order, the newest day comes first: D11 is 2024-02-06 with
            // an empty Mid, and row 13 (2024-02-02) still holds its own 14.7.
            Assert.Equal("Date", Calculate("D10", "=GetPriceHistory(\"MB-CO-0005\",\"\",\"2024-02-01\",\"2024-02-06\",\"Null\",\"V\",\"D\",\"\",\"\",\"Date\",\"Mid\")"));
            Assert.Equal(new[] { "2024-02-06", "", "14.7" }, new[] { "D11", "E11", "E13" }.Select(Show));
        }

        [Fact]
        public void GetPriceHistoryWithForecastAddsTheForecastAndCanHidePreliminaryPrices()
        {
            // History rows for 2024-03-01 and 2024-03-15 come first; the forecast follows from
            // 2024-04-01 in row 4, whose Mid is 15.4.
            Assert.Equal("Date", Calculate("H1", "=GetPriceHistoryWithForecast(\"MB-CO-0005\",\"\",\"2024-03-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"F24M\",\"\",\"Date;Mid\")"));
            Assert.Equal(new[] { "2024-03-01", "2024-03-15", "2024-04-01", "2024-06-01" }, new[] { "H2", "H3", "H4", "H6" }.Select(Show));
            Assert.Equal("15.4", Show("I4"));

            // The same call with TRUE in the eleventh argument drops the 2024-03-15 row, so the
            // April forecast moves up to the second data row.
            Calculate("H10", "=GetPriceHistoryWithForecast(\"MB-CO-0005\",\"\",\"2024-03-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"F24M\",\"TRUE\",\"Date;Mid\")");
            Assert.Equal(new[] { "2024-03-01", "2024-04-01" }, new[] { "H11", "H12" }.Select(Show));

            // No history day in the range: the forecast alone.
            Calculate("AR1", "=GetPriceHistoryWithForecast(\"MB-CO-0005\",\"\",\"2024-03-20\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"F24M\",\"\",\"Date;Mid\")");
            // Even with no history rows, the header row is still written, and the forecast starts
            // directly in the first data row.
            Assert.Equal(new[] { "Mid", "2024-04-01", "15.4", "2024-06-01" }, new[] { "AS1", "AR2", "AS2", "AR4" }.Select(Show));
        }

        [Fact]
        public void SeveralSymbolsShareTheirRowsAndHeaders()
        {
            // Date and Period are written once, and each symbol gets its own Mid column: AM for
            // MB-CO-0005 and AN for MB-AL-0001, whose January average is 2222.0429.
            Assert.Equal("Date", Calculate("AK1", "=GetPriceHistory(\"MB-CO-0005;MB-AL-0001\",\"MonthlyAverage\",\"2024-01-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Period\",\"Mid\")"));
            Assert.Equal(new[] { "Period", "Mid", "Mid", "2024-01", "2222.0429" }, new[] { "AL1", "AM1", "AN1", "AL2", "AN2" }.Select(Show));

            // A weekend: no row, the headers of each symbol still.
            Assert.Equal("Mid", Calculate("AK10", "=GetPriceHistory(\"MB-CO-0005;MB-AL-0001\",\"\",\"2024-01-06\",\"2024-01-07\",\"\",\"V\",\"A\",\"\",\"\",\"Mid\")"));
            Assert.Equal(new[] { "Mid", "" }, new[] { "AL10", "AK11" }.Select(Show));

            // Symbols that run together alike, split elsewhere, are another request.
            Assert.Equal("Date", Calculate("AK20", "=GetPriceHistory(\"MB-CO-0005;MB-AL-0001\",\"\",\"2024-01-02\",\"2024-01-03\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
            Assert.Equal("#N/A Instrument MB-CO-0005MB-AL was not found or is not available to you", Calculate("AK30", "=GetPriceHistory(\"MB-CO-0005MB-AL;-0001\",\"\",\"2024-01-02\",\"2024-01-03\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
        }

        [Fact]
        public void MonthlyAveragesWithoutADateAreOneRowAPeriod()
        {
            // Without a Date column there is one row per month, so January to March fills rows 21
            // to 23, and row 24 is empty.
            Assert.Equal("Period", Calculate("H20", "=GetPriceHistoryWithForecast(\"MB-AL-0001\",\"MonthlyAverage\",\"2024-01-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"\",\"\",\"Period;Mid\")"));
            Assert.Equal(new[] { "2024-01", "2222.0429", "2024-02", "2024-03", "" }, new[] { "H21", "I21", "H22", "H23", "H24" }.Select(Show));
        }

        [Fact]
        public void GetPriceHistoryNonPreliminaryLeavesOutPreliminaryPrices()
        {
            // The end date is omitted and the order is D, so only the 2024-03-01 price (15.35)
            // remains; the 2024-03-15 row, hidden by TRUE in the forecast test, does not appear.
            Assert.Equal("Date", Calculate("L1", "=GetPriceHistoryNonPreliminary(\"MB-CO-0005\",\"\",\"2024-03-01\",,\"\",\"V\",\"D\",\"\",\"\",\"Date\",\"Mid\")"));
            Assert.Equal(new[] { "2024-03-01", "15.35", "" }, new[] { "L2", "M2", "L3" }.Select(Show));
        }

        [Fact]
        public void HistoryErrorsNameWhatIsMissing()
        {
            Assert.Equal("#N/A No price available for QuarterlyAverage", Calculate("P1", "=GetPriceHistory(\"MB-NI-0002\",\"QuarterlyAverage\",\"2024-01-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
            // The earliest date is formatted with the current culture's short-date pattern, so the
            // expected text matches the add-in's message whatever culture the tests run under.
            Assert.Equal($"#N/A No price available for MonthlyAverage before {new DateTime(2024, 1, 10):d}", Calculate("P2", "=GetPriceHistory(\"MB-NI-0002\",\"MonthlyAverage\",\"2023-01-01\",\"2023-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
            Assert.Equal("#N/A Instrument XX-1 was not found or is not available to you", Calculate("P3", "=GetPriceHistory(\"XX-1\",\"\",\"2024-01-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
            Assert.Equal("#N/A Price calculation type not found", Calculate("P4", "=GetPriceHistory(\"MB-CO-0005\",\"WeeklyAverage\",\"2024-01-01\",\"2024-03-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
            // A start date after the end date is rejected with its own message rather than giving
            // an empty result.
            Assert.Equal("#N/A StartDate is greater than the EndDate", Calculate("P5", "=GetPriceHistory(\"MB-CO-0005\",\"\",\"2024-03-01\",\"2024-01-31\",\"\",\"V\",\"A\",\"\",\"\",\"Date\",\"Mid\")"));
        }

        [Fact]
        public void AvailableConversionsAreListedFromTheReferenceData()
        {
            // With V the currencies run down the column, EUR in T1 and GBP in T2; with H below,
            // the units run across, kg in T4 and lb in U4.
            Assert.Equal("EUR", Calculate("T1", "=GetAvailableCurrencyConversions(\"MB-CO-0005\",\"V\")"));
            Assert.Equal("GBP", Show("T2"));
            Assert.Equal("kg", Calculate("T4", "=GetAvailableUnitofMeasureConversions(\"MB-AL-0001\",\"H\")"));
            Assert.Equal("lb", Show("U4"));
        }

        [Fact]
        public void GetExchangeAverageRoundsTheFieldAskedFor()
        {
            // An empty field gives the default value, 8352. A weekend date gives plain "No data"
            // text, not an #N/A error, and an unknown field gives an error whose start is the only
            // part checked.
            Assert.Equal("8352", Calculate("T6", "=GetExchangeAverage(\"LME\",\"CA\",\"2024-01-05\",\"\")"));
            Assert.Equal("8403", Calculate("T7", "=GetExchangeAverage(\"LME\",\"CA\",\"2024-01-05\",\"bid3M\")"));
            Assert.Equal("No data", Calculate("T8", "=GetExchangeAverage(\"LME\",\"CA\",\"2024-01-06\",\"\")"));
            Assert.StartsWith("#N/A Invalid field.", Calculate("T9", "=GetExchangeAverage(\"LME\",\"CA\",\"2024-01-05\",\"bid99\")"));
        }

        [Fact]
        public void GetIndexCalculationSendsTheParametersToTheAnalyticsService()
        {
            // Four numeric parameters are passed through and return 83.
            Assert.Equal("83", Calculate("T11", "=GetIndexCalculation(\"GetForgedSteelLabour\",10,20,30,40)"));
            // A text parameter comes back as the service's own message, prefixed with "#N/A Server
            // error:"; parameter 3 is the "x".
            Assert.Equal("#N/A Server error: Parameter 3 is not a number", Calculate("T12", "=GetIndexCalculation(\"GetForgedSteelLabour\",10,20,\"x\",40)"));
            // The empty argument between 10 and 20 is not counted, so the service sees two
            // parameters, and this message has no #N/A prefix.
            Assert.Equal("Incorrect number of parameters for GetForgedSteelLabour. Expected 4, got 2.", Calculate("T13", "=GetIndexCalculation(\"GetForgedSteelLabour\",10,,20)"));
        }
    }
}
