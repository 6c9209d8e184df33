/*
 * Checks how the API's domain types read and write JSON with Newtonsoft.Json. A custom converter
 * picks the concrete item type of reference data from its type field and refuses incomplete input.
 * Prices, forecasts and rollover calendars each have their own date and number formats. These
 * tests need no server or workbook, so the class stays outside the shared collection.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using PririVo.Tricks.Api.Domain.Prices;
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Api.Domain.References.ReferencesData;
using Xunit;

namespace Tests.Libraries
{
    public class ApiDomainJsonTests
    {
        [Fact]
        public void ReferenceDataConverterReadsItemsAsTheTypeNamed()
        {
            // Items come before type here and after it below, so the converter does not depend on
            // property order.
            var data = JsonConvert.DeserializeObject<ApiReferenceData>(
                "{\"items\":[{\"id\":\"USD\",\"availableConversionIds\":[\"EUR\"]}],\"type\":\"Currency\"}",
                new ApiReferenceDataJsonConverter());

            Assert.Equal(ApiReferenceDataType.Currency, data.Type);
            // The Currency type makes each item an ApiCurrencyReferenceData.
            var currency = Assert.IsType<ApiCurrencyReferenceData>(Assert.Single(data.Items));
            Assert.Equal("USD", currency.Id);
            Assert.Equal(new[] { "EUR" }, currency.AvailableConversionIds);

            var types = JsonConvert.DeserializeObject<ApiReferenceData>("{\"type\":\"PriceCalculationType\",\"items\":[{\"id\":\"MonthlyAverage\"}]}", new ApiReferenceDataJsonConverter());
            Assert.IsType<ApiPriceCalculationTypeReferenceData>(Assert.Single(types.Items));
        }

        /// <summary>
        /// A missing type, missing items and an unknown type each throw a
        /// JsonSerializationException with its own message.
        /// </summary>
        [Theory]
        [InlineData("{\"items\":[]}", "'type' field is mandatory.")]
        [InlineData("{\"type\":\"Currency\"}", "'items' field is mandatory.")]
        [InlineData("{\"type\":\"Nothing\",\"items\":[]}", "Unexpected reference type:Nothing")]
        public void ReferenceDataConverterRefusesIncompleteData(string json, string message)
        {
            var error = Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<ApiReferenceData>(json, new ApiReferenceDataJsonConverter()));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void PriceReadsDatesAndConcreteForwardCurves()
        {
            var price = JsonConvert.DeserializeObject<ApiPrice>(
                "{\"date\":\"2024-01-05\",\"assessmentDate\":\"2024-01-05T00:00:00+01:00\",\"mid\":10.5,\"forwardCurves\":[{\"forwardCode\":\"M1\",\"mid\":11}]}");

            // The JSON field date is read into RequestedDate.
            Assert.Equal(new DateTime(2024, 1, 5), price.RequestedDate.Date);
            // The assessment date keeps its +01:00 offset rather than being moved to UTC.
            Assert.Equal(TimeSpan.FromHours(1), price.AssessmentDate.Offset);
            // The forward curve item is read as the concrete ApiForwardCurvePrice type, and its
            // integer mid 11 becomes the decimal 11.
            var curve = Assert.IsType<ApiForwardCurvePrice>(Assert.Single(price.ForwardCurves));
            Assert.Equal(11m, curve.Mid);
        }

        [Fact]
        public void PriceWritesChangesRoundedAndProportionsWhole()
        {
            // The change 3.456 is written rounded to 3.46, while the proportion 0.12345 keeps all
            // its digits; RequestedDate is written under the name date with no time.
            var json = JsonConvert.SerializeObject(new ApiPrice { RequestedDate = new DateTimeOffset(2024, 1, 5, 0, 0, 0, TimeSpan.Zero), MidChangeSincePrevious = 3.456m, MidChangeSincePreviousProportion = 0.12345m });

            Assert.Contains("\"date\":\"2024-01-05\"", json);
            Assert.Contains("\"MidChangeSincePrevious\":3.46", json);
            Assert.Contains("\"MidChangeSincePreviousProportion\":0.12345", json);
        }

        [Fact]
        public void ForecastDatesAreReadAsUtcAndWrittenWithZ()
        {
            // A publication date with no offset is read as UTC, keeping hour 10, and is written
            // back with milliseconds and a Z.
            var forecast = JsonConvert.DeserializeObject<ApiForecast>("{\"publicationDate\":\"2024-02-01T10:30:00\"}");

            Assert.Equal(TimeSpan.Zero, forecast.PublicationDate.Offset);
            Assert.Equal(10, forecast.PublicationDate.Hour);
            Assert.Contains("\"PublicationDate\":\"2024-02-01T10:30:00.000Z\"", JsonConvert.SerializeObject(forecast));
        }

        [Fact]
        public void RolloverCalendarWritesDatesWithoutTime()
        {
            // The 15:00 time is dropped when written, so the date reads back as midnight.
            var json = JsonConvert.SerializeObject(new RolloverCalendar { Dates = new[] { new DateTime(2024, 3, 28, 15, 0, 0) } });

            Assert.Contains("\"Dates\":[\"2024-03-28\"]", json);
            Assert.Equal(new DateTime(2024, 3, 28), JsonConvert.DeserializeObject<RolloverCalendar>(json).Dates.Single());
        }
    }
}
