// Stand-in for the pricing API: instruments, prices, price history and reference data, filtered by
// symbol and date and converted with the rates of the data file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Fusion.Newtonsoft.Json.OptionalFields;
using Newtonsoft.Json;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Api.Domain.References.ReferenceDataTypes;
using PririVo.Tricks.Api.Domain.References.ReferencesData;
using PririVo.Tricks.Api.Domain.ResponseModels;
using PririVo.Tricks.Api.Domain.ResponseModels.Errors;
using PririVo.Tricks.Data.Domain.Models.References;

namespace TricksServer
{
    internal class PricingApi
    {
        private const string Actual = "Actual";

        private readonly StandInData _data;

        public PricingApi(StandInData data)
        {
            _data = data;
        }

        public Reply Handle(string route, NameValueCollection values)
        {
            var errors = new List<ModelValidationError>();
            var symbols = List(values["symbols"]);
            var fields = List(values["fields"]);
            Reply reply;
            switch (route)
            {
                case "Instruments":
                    reply = Reply.Json(200, new InstrumentDetailsResponseModel
                    {
                        Instruments = (symbols.Any() ? symbols.Select(Find).Where(i => i != null) : _data.Instruments)
                            .Select(i => WithOptionalFields(Copy(i.Instrument), fields)).ToList(),
                        InvalidInstruments = InvalidInstruments(symbols)
                    });
                    break;
                case "Prices":
                case "Prices/history":
                    reply = Prices(values, symbols, fields, route == "Prices/history", errors);
                    break;
                case "References":
                    reply = References(values["types"], errors);
                    break;
                default:
                    return Reply.Status(404);
            }
            return errors.Any() ? Reply.Json(400, new InvalidParametersResponseModel { InvalidParameters = errors }) : reply;
        }

        private Reply Prices(NameValueCollection values, List<string> symbols, List<string> fields, bool history, List<ModelValidationError> errors)
        {
            var calculationType = values["priceCalculationType"] ?? Actual;
            var currency = values["targetCurrency"];
            var unit = values["targetUnitOfMeasure"];
            var dates = List(values["dates"]).Select(d => Date(d, "dates", errors)).ToList();
            var from = values["fromDate"] == null ? DateTime.MinValue : Date(values["fromDate"], "fromDate", errors);
            var to = values["toDate"] == null ? DateTime.UtcNow.Date : Date(values["toDate"], "toDate", errors);
            var calendarType = ApiCalendarType.AssessmentDays;

            Check(errors, symbols.Any(), "symbols", "At least one symbol is required");
            Check(errors, calculationType == Actual || _data.PriceCalculationTypes.Contains(calculationType), "priceCalculationType", $"Unknown price calculation type {calculationType}");
            Check(errors, currency == null || _data.Currencies.Any(c => c.Id == currency), "targetCurrency", $"Unknown currency {currency}");
            Check(errors, unit == null || _data.UnitsOfMeasure.Any(u => u.Id == unit), "targetUnitOfMeasure", $"Unknown unit of measure {unit}");
            Check(errors, to >= from, "toDate", "toDate must not be before fromDate");
            Check(errors, values["calendarType"] == null || Enum.TryParse(values["calendarType"], out calendarType), "calendarType", $"Unknown calendar type {values["calendarType"]}");
            Check(errors, values["fieldReturned"] == null || new[] { "Low", "Mid", "High" }.Contains(values["fieldReturned"]), "fieldReturned", "fieldReturned must be Low, Mid or High");
            if (errors.Any())
            {
                return null;
            }

            var calendar = new RolloverCalendar { Type = calendarType, Dates = new List<DateTime>() };
            var instruments = new List<ApiInstrumentPrices>();
            foreach (var instrument in symbols.Select(Find).Where(i => i != null))
            {
                var offers = calculationType == Actual || (instrument.Instrument.PriceCalculationTypeIds?.Contains(calculationType) ?? false);
                var series = offers ? Series(instrument.Prices, calculationType) : new List<ApiPrice>();
                var factor = Factor(instrument.Instrument, currency, unit);
                var prices = history
                    ? History(series, from, to, calendarType, values["carryForward"] == "True" || values["carryForward"] == "true", values["hidePreliminary"] == "True" || values["hidePreliminary"] == "true", calendar)
                    : dates.Any() ? dates.Select(d => OnOrBefore(series, d)).Where(p => p != null).ToList() : series.Skip(series.Count - 1).ToList();

                instruments.Add(new ApiInstrumentPrices
                {
                    Symbol = instrument.Instrument.Symbol,
                    ExchangeContract = instrument.Instrument.ExchangeContract,
                    FirstDate = series.FirstOrDefault()?.AssessmentDate,
                    LastDate = series.LastOrDefault()?.AssessmentDate,
                    Prices = factor == null ? new List<IApiPrice>() : prices.Select(p => WithOptionalFields(Convert(p, factor.Value), fields)).ToList<IApiPrice>(),
                    Forecast = history && factor != null && instrument.Forecast != null && values["forecastType"] != null && (instrument.Instrument.ForecastTypeIds?.Contains(values["forecastType"]) ?? false)
                        ? new ApiForecast
                        {
                            Symbol = instrument.Instrument.Symbol,
                            Version = instrument.Forecast.Version,
                            PublicationDate = instrument.Forecast.PublicationDate,
                            ForecastPrices = instrument.Forecast.Prices.Select(p => new ApiForecastPrice { Date = p.Date, Low = p.Low * factor.Value, Mid = p.Mid * factor.Value, High = p.High * factor.Value }).ToList()
                        }
                        : null
                });
            }

            return Reply.Json(200, new InstrumentPricesResponseModel
            {
                Instruments = instruments,
                InvalidInstruments = InvalidInstruments(symbols),
                Calendar = history ? calendar : null,
                PriceCalculationType = calculationType
            });
        }

        /// <summary>Daily prices, or their averages by month, quarter or year, with the changes since the previous price.</summary>
        private static List<ApiPrice> Series(List<PriceData> data, string calculationType)
        {
            var ordered = data.OrderBy(p => p.Date).ToList();
            Func<DateTime, string> period;
            switch (calculationType)
            {
                case "MonthlyAverage": period = d => d.ToString("yyyy-MM", CultureInfo.InvariantCulture); break;
                case "QuarterlyAverage": period = d => $"Q{(d.Month + 2) / 3} {d.Year}"; break;
                case "YearlyAverage": period = d => d.Year.ToString(CultureInfo.InvariantCulture); break;
                default: period = null; break;
            }
            if (period != null)
            {
                ordered = ordered.GroupBy(p => period(p.Date)).Select(g => new PriceData
                {
                    Date = g.Last().Date,
                    Low = Math.Round(g.Average(p => p.Low), 4),
                    Mid = Math.Round(g.Average(p => p.Mid), 4),
                    High = Math.Round(g.Average(p => p.High), 4),
                    Preliminary = g.Any(p => p.Preliminary)
                }).ToList();
            }

            var series = new List<ApiPrice>();
            PriceData previous = null, previousFinal = null;
            foreach (var price in ordered)
            {
                series.Add(new ApiPrice
                {
                    RequestedDate = price.Date,
                    AssessmentDate = price.Date,
                    Low = price.Low,
                    Mid = price.Mid,
                    High = price.High,
                    PreliminaryPrice = price.Preliminary,
                    AssessmentPeriod = period?.Invoke(price.Date),
                    LowChangeSincePrevious = price.Low - previous?.Low,
                    MidChangeSincePrevious = price.Mid - previous?.Mid,
                    HighChangeSincePrevious = price.High - previous?.High,
                    LowChangeSincePreviousProportion = Proportion(price.Low, previous?.Low),
                    MidChangeSincePreviousProportion = Proportion(price.Mid, previous?.Mid),
                    HighChangeSincePreviousProportion = Proportion(price.High, previous?.High),
                    MidChangeSincePreviousNonPreliminary = price.Mid - previousFinal?.Mid,
                    MidChangeSincePreviousNonPreliminaryProportion = Proportion(price.Mid, previousFinal?.Mid)
                });
                previous = price;
                previousFinal = price.Preliminary ? previousFinal : price;
            }
            return series;
        }

        /// <summary>
        /// The prices between the dates. With weekdays as calendar, every weekday is a calendar date,
        /// and carrying forward gives each the last price on or before it.
        /// </summary>
        private static List<ApiPrice> History(List<ApiPrice> series, DateTime from, DateTime to, ApiCalendarType calendarType, bool carryForward, bool hidePreliminary, RolloverCalendar calendar)
        {
            var shown = series.Where(p => !hidePreliminary || p.PreliminaryPrice != true).ToList();
            var inRange = shown.Where(p => p.AssessmentDate.Date >= from && p.AssessmentDate.Date <= to).ToList();
            var calendarDates = inRange.Select(p => p.AssessmentDate.Date).ToList();
            if (calendarType == ApiCalendarType.Weekdays && shown.Any())
            {
                var first = new[] { from, shown.First().AssessmentDate.Date }.Max();
                calendarDates = Enumerable.Range(0, Math.Max(0, (to - first).Days + 1)).Select(d => first.AddDays(d))
                    .Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday).ToList();
                if (carryForward)
                {
                    inRange = calendarDates.Select(d => OnOrBefore(shown, d)).Where(p => p != null).ToList();
                }
            }
            calendar.Dates = calendar.Dates.Union(calendarDates).OrderBy(d => d).ToList();
            return inRange;
        }

        private static ApiPrice OnOrBefore(List<ApiPrice> series, DateTime date)
        {
            var price = (ApiPrice)series.LastOrDefault(p => p.AssessmentDate.Date <= date)?.Clone();
            if (price != null)
            {
                price.RequestedDate = date;
            }
            return price;
        }

        /// <summary>Target currency per target unit for one of the instrument's; null when no rate is known.</summary>
        private decimal? Factor(ApiInstrument instrument, string currency, string unit)
        {
            decimal? Rate(List<ConversionData> conversions, string source, string target) =>
                target == null || target == source ? 1m
                : conversions.FirstOrDefault(c => c.Id == source)?.Rates.TryGetValue(target, out var rate) == true ? rate : (decimal?)null;

            return Rate(_data.Currencies, instrument.CurrencyId, currency) / Rate(_data.UnitsOfMeasure, instrument.UnitOfMeasureId, unit);
        }

        private static ApiPrice Convert(ApiPrice price, decimal factor)
        {
            var converted = (ApiPrice)price.Clone();
            converted.Low = Math.Round(price.Low * factor, 4);
            converted.Mid = Math.Round(price.Mid * factor, 4);
            converted.High = Math.Round(price.High * factor, 4);
            converted.LowChangeSincePrevious *= factor;
            converted.MidChangeSincePrevious *= factor;
            converted.HighChangeSincePrevious *= factor;
            converted.MidChangeSincePreviousNonPreliminary *= factor;
            return converted;
        }

        private Reply References(string types, List<ModelValidationError> errors)
        {
            List<ConversionData> conversions;
            Func<ConversionData, ReferenceData> item;
            switch (types)
            {
                case nameof(ReferenceDataType.Currency):
                    conversions = _data.Currencies;
                    item = c => new ApiCurrencyReferenceData { Id = c.Id, Description = c.Description, AvailableConversionIds = c.Rates.Keys.ToList() };
                    break;
                case nameof(ReferenceDataType.UnitOfMeasure):
                    conversions = _data.UnitsOfMeasure;
                    item = u => new ApiUnitOfMeasureReferenceData { Id = u.Id, Description = u.Description, AvailableConversionIds = u.Rates.Keys.ToList() };
                    break;
                default:
                    Check(errors, false, "types", $"Unknown reference data type {types}");
                    return null;
            }

            return Reply.Json(200, new ReferencesResponseModel
            {
                References = new[] { new ApiReferenceData { Type = (ApiReferenceDataType)Enum.Parse(typeof(ApiReferenceDataType), types), Items = conversions.Select(item).ToList() } }
            });
        }

        private InstrumentData Find(string symbol) => _data.Instruments.FirstOrDefault(i => string.Equals(i.Instrument.Symbol, symbol, StringComparison.OrdinalIgnoreCase));

        private List<InstrumentValidationError> InvalidInstruments(List<string> symbols) => symbols.Where(s => Find(s) == null)
            .Select(s => new InstrumentValidationError { Symbol = s, Error = ValidationErrorType.NotFound, Message = $"Instrument {s} was not found or is not available to you" })
            .ToList();

        /// <summary>Leaves out the optional fields that were not asked for.</summary>
        private static T WithOptionalFields<T>(T value, List<string> fields)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && p.IsDefined(typeof(OptionalFieldAttribute), true) && !fields.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
            {
                if (!property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null)
                {
                    property.SetValue(value, null);
                }
            }
            return value;
        }

        private static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        private static decimal? Proportion(decimal value, decimal? previous) => previous > 0 ? Math.Round((value - previous.Value) / previous.Value, 6) : (decimal?)null;

        private static List<string> List(string value) => (value ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();

        private static DateTime Date(string value, string parameter, List<ModelValidationError> errors)
        {
            var valid = DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
            Check(errors, valid, parameter, $"{value} is not a date");
            return date;
        }

        private static void Check(List<ModelValidationError> errors, bool valid, string parameter, string message)
        {
            if (!valid)
            {
                errors.Add(new ModelValidationError { Parameter = parameter, Error = ValidationErrorType.Invalid, Message = message });
            }
        }
    }
}
