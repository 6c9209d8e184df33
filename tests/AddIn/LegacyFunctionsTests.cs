/*
 * Checks a second set of worksheet functions in the shared workbook. The single-value ones return
 * one field of a price. The list ones spill a header row from the anchor cell with one record per
 * row below it. Cells start at column X, clear of the other classes' blocks.
 */
using System.Linq;
using Xunit;
using static Tests.StandIn;

namespace Tests.AddIn
{
    [Collection(nameof(StandIn))]
    public class LegacyFunctionsTests
    {
        [Fact]
        public void GetLatestPriceDataGivesTheFieldOfTheLastPrice()
        {
            Assert.Equal("14.85", Calculate("X1", "=GetLatestPriceData(\"MB-CO-0005\",\"Mid\")"));
        }

        [Fact]
        public void GetPriceDataGivesTheFieldOnTheDate()
        {
            Assert.Equal("2237", Calculate("X2", "=GetPriceData(\"MB-AL-0001\",\"High\",\"2024-01-05\")"));
            Assert.Equal("#N/A Instrument XX-1 was not found or is not available to you", Calculate("X3", "=GetPriceData(\"XX-1\",\"High\",\"2024-01-05\")"));
            // An empty symbol gives the Symbol parameter message, while an unknown symbol such as
            // XX-1 gives the not-found message.
            Assert.Equal("#N/A Invalid parameter: Symbol", Calculate("X4", "=GetPriceData(\"\",\"High\",\"2024-01-05\")"));
        }

        [Fact]
        public void GetReferenceDataListsTheFilteredInstruments()
        {
            Assert.Equal("Symbol", Calculate("X6", "=GetReferenceData(\"V\",\"aluminium\")"));
            // Only one instrument matches the aluminium filter, so X8 below its row is empty.
            Assert.Equal(new[] { "Product", "MB-AL-0001", "Aluminium P1020A", "" }, new[] { "Y6", "X7", "Y7", "X8" }.Select(Show));
        }

        [Fact]
        public void GetFieldsDataListsThePriceFields()
        {
            Assert.Equal("Low", Calculate("X10", "=GetFieldsData(\"MB-CO-0005\",\"H\")"));
            // With H the fields run across row 10, from Low in the anchor to AssessmentDate in
            // AE10.
            Assert.Equal(new[] { "Mid", "AssessmentDate" }, new[] { "Y10", "AE10" }.Select(Show));
        }

        [Fact]
        public void GetPriceDataHistoryListsTheFieldsByDate()
        {
            Assert.Equal("Date", Calculate("X14", "=GetPriceDataHistory(\"MB-CO-0005\",\"2024-01-02\",\"2024-01-05\",\"V\",\"A\",\"Date\",\"Mid\",\"Currency\")"));
            // The fields Date, Mid and Currency become columns X, Y and Z. The four days from
            // 2024-01-02 to 2024-01-05 fill rows 15 to 18, so X19 is empty.
            Assert.Equal(new[] { "Mid", "2024-01-02", "14.5", "US Dollar", "2024-01-05", "" }, new[] { "Y14", "X15", "Y15", "Z15", "X18", "X19" }.Select(Show));
        }
    }
}
