/*
 * Checks the instrument, field, price-calculation-type and price functions in the shared workbook,
 * along with the errors given for bad arguments, a signed-out session and a required update. The
 * last two tests change shared state, the sign-in or the server's update entry. Their finally
 * blocks put it back, so later tests in the collection still run signed in against the original
 * versions.
 */
using System;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Update;
using Xunit;
using static Tests.StandIn;

namespace Tests.AddIn
{
    [Collection(nameof(StandIn))]
    public class PriceFunctionsTests
    {
        [Fact]
        public void GetInstrumentsListsTheFilteredInstrumentsBelowTheirFields()
        {
            // The nickel filter matches one instrument, MB-NI-0002, with its description in column
            // M, and row 3 is empty.
            Assert.Equal("Symbol", Calculate("A1", "=GetInstruments(\"V\",\"nickel\")"));
            Assert.Equal("LegacyCode", Show("B1"));
            Assert.Equal("MB-NI-0002", Show("A2"));
            Assert.Equal("Nickel briquettes, in-whs Europe, EUR/tonne", Show("M2"));
            Assert.Equal("", Show("A3"));

            // A filter that matches nothing gives an error instead of a header row alone.
            Assert.Equal("#N/A No instruments available for selected filter", Calculate("A5", "=GetInstruments(\"H\",\"gold\")"));
        }

        [Fact]
        public void GetInstrumentFieldsListsTheFieldsAcrossForHorizontal()
        {
            Assert.Equal("Date", Calculate("A10", "=GetInstrumentFields(\"MB-CO-0005\",\"\",\"H\")"));
            Assert.Equal("AssessmentDate", Show("B10"));
            Assert.Equal("Period", Show("C10"));
            Assert.Equal("", Show("A11"));

            // E45 and AS5 (columns 4 and 44, rows 44 and 4) have bounds whose digits run together alike.
            Calculate("E45", "=GetInstrumentFields(\"MB-CO-0005\",\"\",\"H\")");
            Calculate("AS5", "=GetInstrumentFields(\"MB-CO-0005\",\"\",\"H\")");
            // Each formula's second field lands beside its own anchor, so neither spilled result
            // was taken for the other's.
            Assert.Equal(("AssessmentDate", "AssessmentDate"), (Show("F45"), Show("AT5")));
        }

        [Fact]
        public void GetPriceCalculationTypesStartsWithActual()
        {
            // MB-NI-0002 offers only Actual and MonthlyAverage, which is why QuarterlyAverage
            // fails for it in the history error test.
            Assert.Equal("Actual", Calculate("A14", "=GetPriceCalculationTypes(\"MB-NI-0002\",\"V\")"));
            Assert.Equal("MonthlyAverage", Show("A15"));
            Assert.Equal("", Show("A16"));
        }

        [Fact]
        public void GetLatestPriceGivesTheFieldOfTheLastPrice()
        {
            Assert.Equal("2253.8", Calculate("A20", "=GetLatestPrice(\"MB-AL-0001\",\"\",\"Mid\",\"\",\"\")"));
            // Instrument attributes such as Product can be asked for like price fields.
            Assert.Equal("Aluminium P1020A", Calculate("A21", "=GetLatestPrice(\"MB-AL-0001\",\"\",\"Product\",\"\",\"\")"));
        }

        [Fact]
        public void GetPriceConvertsToTheTargetCurrencyAndUnit()
        {
            // Without conversion the price is 14.65. The converted call below works out as 14.65 ×
            // 0.92 / 0.453592 ≈ 29.7139, dividing by the pounds per kilogram.
            Assert.Equal("14.65", Calculate("A24", "=GetPrice(\"MB-CO-0005\",\"\",\"Mid\",\"2024-01-05\",\"\",\"\")"));
            // 14.65 $/lb at 0.92 EUR per $ and 0.453592 kg per lb.
            Assert.Equal("29.7139", Calculate("A25", "=GetPrice(\"MB-CO-0005\",\"\",\"Mid\",\"2024-01-05\",\"EUR\",\"kg\")"));
            // 2023-06-30 lies before the first price, 2024-01-02, and the date in the message
            // follows the current culture.
            Assert.Equal($"#N/A No price available before {new DateTime(2024, 1, 2):d}", Calculate("A26", "=GetPrice(\"MB-CO-0005\",\"\",\"Mid\",\"2023-06-30\",\"\",\"\")"));
        }

        [Fact]
        public void ABadArgumentGivesTheMessageOfItsParameter()
        {
            // Each bad argument names its parameter: Q is not an order, an empty symbol, an
            // omitted date, and a 1950 start date.
            Assert.Equal("#N/A Invalid parameter: VerticalHorizontalOrder", Calculate("A28", "=GetInstruments(\"Q\",\"\")"));
            Assert.Equal("#N/A Invalid parameter: Symbol", Calculate("A29", "=GetPriceCalculationTypes(\"\",\"V\")"));
            Assert.Equal("#N/A Invalid parameter: Date", Calculate("A30", "=GetExchangeAverage(\"LME\",\"CA\",,\"\")"));
            // The error comes from the 1950 start date; an omitted end date is accepted in the
            // non-preliminary test.
            Assert.Equal("#N/A Invalid parameter: StartDate", Calculate("B30", "=GetPriceHistory(\"MB-CO-0005\",\"\",\"1950-01-02\",,\"\",\"V\",\"A\",\"\",\"\",\"Date\")"));
        }

        [Fact]
        public void FunctionsAreRefusedWhenLoggedOut()
        {
            // Logging out ends the session shared by the collection, so the finally block signs in
            // again.
            RefreshTokenAuthenticator.Logout();
            try
            {
                Assert.Equal("#N/A Log in required", Calculate("A31", "=GetPrice(\"MB-CO-0005\",\"\",\"Mid\",\"2024-01-04\",\"\",\"\")"));
                // Even the index calculation, which needs no instrument, is refused while signed
                // out.
                Assert.Equal("#N/A Log in required", Calculate("A32", "=GetIndexCalculation(\"GetForgedSteelSGA\")"));
            }
            finally
            {
                Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
            }
        }

        [Fact]
        public void FunctionsAreRefusedWhenAnUpdateIsRequired()
        {
            var update = Server.Data.Updates["excel-addin"];
            // The original versions are saved so the finally block can restore them.
            var (latest, minimum) = (update.LatestVersion, update.MinimumVersion);
            try
            {
                update.LatestVersion = update.MinimumVersion = "9.0.0.0";
                Assert.True(UpdateAction.CheckUpdateAction().UpdateRequired);
                Assert.Equal("#N/A Update required", Calculate("A34", "=GetLatestPrice(\"MB-CO-0005\",\"\",\"Mid\",\"\",\"\")"));
            }
            finally
            {
                update.MinimumVersion = minimum;
                UpdateAction.CheckUpdateAction();
                update.LatestVersion = latest;
            }
            Assert.False(UpdateAction.IsDeprecated);
        }
    }
}
