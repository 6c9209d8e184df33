/*
 * Adds query parameters and diagnostic headers to REST requests through chained extension methods.
 * Most optional values are skipped when null, default or blank, so callers can chain every setter
 * without checking. Lists are comma-joined, and dates are formatted with the shared request date
 * format. Each method returns the request it was given, so calls compose.
 */
using System;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using RestSharp;
using System.Collections.Generic;
using System.Linq;
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Data.Domain.Models.References;
using ApiCalendarType = PririVo.Tricks.Api.Domain.References.ReferenceDataTypes.ApiCalendarType;

namespace Mind.Tricks.Excel.Extensions
{
    internal static class RestRequestExtensions
    {
        /// <summary>
        /// Joins multi-valued parameters into one string.
        /// </summary>
        private const string RestParameterSeparator = ",";

        #region Parameters

        internal static IRestRequest AddOrUpdateInstrumentSymbolsParameter(this IRestRequest request,
                                                                           string symbol)
        {
            // Wraps a single symbol so it follows the same joining path as a list.
            return request.AddOrUpdateInstrumentSymbolsParameter(new[] { symbol });
        }

        internal static IRestRequest AddOrUpdateInstrumentSymbolsParameter(this IRestRequest request,
                                                                           IEnumerable<string> symbols)
        {
            // ["A","B"] becomes "A,B"; an empty list still adds the parameter with an empty
            // string.
            return request.AddOrUpdateParameter(CommonValues.Rest.InstrumentSymbolsParameter, string.Join(RestParameterSeparator, symbols));
        }

        internal static IRestRequest AddOrUpdateDatesParameter(this IRestRequest request,
                                                               IEnumerable<DateTimeOffset> dates)
        {
            // Each date is formatted first, then joined by the string overload.
            return request.AddOrUpdateDatesParameter(dates.Select(d => d.ToString(CommonValues.RequestDateFormat)));
        }

        internal static IRestRequest AddOrUpdateDatesParameter(this IRestRequest request,
                                                               IEnumerable<string> dates)
        {
            return request.AddOrUpdateParameter(CommonValues.Rest.DatesParameter, string.Join(RestParameterSeparator, dates));
        }

        internal static IRestRequest AddOrUpdateStartDateParameter(this IRestRequest request,
                                                                   DateTimeOffset date)
        {
            return request.AddOrUpdateParameter(CommonValues.Rest.StartDateParameter, date.ToString(CommonValues.RequestDateFormat));
        }

        internal static IRestRequest AddOrUpdateEndDateParameter(this IRestRequest request,
                                                                 DateTimeOffset date)
        {
            // A default DateTimeOffset means no end date, so the parameter is omitted.
            return date == default
                       ? request
                       : request.AddOrUpdateParameter(CommonValues.Rest.EndDateParameter, date.ToString(CommonValues.RequestDateFormat));
        }

        internal static IRestRequest AddOrUpdateDateParameter(this IRestRequest request,
                                                              DateTimeOffset date)
        {
            return request.AddOrUpdateParameter(CommonValues.Rest.DateParameter, date.ToString(CommonValues.RequestDateFormat));
        }

        internal static IRestRequest AddOrUpdateForecastTypeParameter(this IRestRequest request,
                                                                      string forecastType)
        {
            // A null forecast type leaves the request unchanged.
            return forecastType == null ? request : request.AddOrUpdateParameter(CommonValues.Rest.ForecastTypeParameter, forecastType);
        }

        internal static IRestRequest AddOrUpdateHidePreliminaryParameter(this IRestRequest request,
                                                                         bool hidePreliminary)
        {
            // Only true is sent; false leaves the parameter out.
            return hidePreliminary ? request.AddOrUpdateParameter(CommonValues.Rest.HidePreliminaryParameter, hidePreliminary) : request;
        }

        internal static IRestRequest AddOrUpdateFieldReturnedParameter(this IRestRequest request,
                                                                       string fieldReturned)
        {
            // A null field name leaves the request unchanged.
            return fieldReturned == null ? request : request.AddOrUpdateParameter(CommonValues.Rest.FieldReturnedParameter, fieldReturned);
        }

        internal static IRestRequest AddOrUpdateTypesParameter(this IRestRequest request,
                                                               ReferenceDataType referenceDataType)
        {
            return request.AddOrUpdateParameter(CommonValues.Rest.ReferencesTypesParameter, referenceDataType);
        }

        internal static IRestRequest AddOrUpdateFillSettingsParameter(this IRestRequest request,
                                                                      FillSetting fillSetting)
        {
            // ValueOnly sends no carry-forward with assessment days; CarryForward sends
            // carry-forward with weekdays; Null sends no carry-forward with weekdays; any other
            // value throws.
            switch (fillSetting)
            {
                case FillSetting.ValueOnly:
                    // The calendar type uses AddParameter, which appends rather than replaces, so
                    // each call adds another calendar type entry.
                    return request
                        .AddOrUpdateParameter(CommonValues.Rest.CarryForwardParameter, false)
                        .AddParameter(CommonValues.Rest.CalendarTypeParameter, ApiCalendarType.AssessmentDays);

                case FillSetting.CarryForward:
                    return request
                        .AddOrUpdateParameter(CommonValues.Rest.CarryForwardParameter, true)
                        .AddParameter(CommonValues.Rest.CalendarTypeParameter, ApiCalendarType.Weekdays);

                case FillSetting.Null:
                    return request
                        .AddOrUpdateParameter(CommonValues.Rest.CarryForwardParameter, false)
                        .AddParameter(CommonValues.Rest.CalendarTypeParameter, ApiCalendarType.Weekdays);

                default:
                    throw new ArgumentOutOfRangeException(nameof(fillSetting), fillSetting, null);
            }
        }

        internal static IRestRequest AddOrUpdatePriceCalculationTypeParameter(this IRestRequest request,
                                                                              string publishedAverageType)
        {
            // The default calculation type is not sent; only other values add the parameter.
            return PriceCalculationTypeHelper.IsDefault(publishedAverageType)
                       ? request
                       : request.AddOrUpdateParameter(CommonValues.Rest.PriceCalculationTypeParameter, publishedAverageType);
        }

        internal static IRestRequest AddOrUpdateOptionalFieldsParameter(this IRestRequest request,
                                                                        IEnumerable<string> optionalFields)
        {
            // Joined like symbols; an empty list adds an empty value.
            return request.AddOrUpdateParameter(CommonValues.Rest.OptionalFieldsParameter, string.Join(RestParameterSeparator, optionalFields));
        }

        internal static IRestRequest AddOrUpdateTargetCurrencyParameter(this IRestRequest request,
                                                                        string targetCurrency)
        {
            // Blank or null currency leaves the request unchanged.
            return request.AddOrUpdateParameterIfValueNotNullOrWhiteSpace(CommonValues.Rest.TargetCurrencyParameter, targetCurrency);
        }

        internal static IRestRequest AddOrUpdateTargetUnitOfMeasureParameter(this IRestRequest request,
                                                                             string targetUnitOfMeasure)
        {
            // Blank or null unit leaves the request unchanged.
            return request.AddOrUpdateParameterIfValueNotNullOrWhiteSpace(CommonValues.Rest.TargetUnitOfMeasureParameter, targetUnitOfMeasure);
        }

        #endregion

        #region Headers

        /// <summary>
        /// Each call makes a new GUID as correlation id. With function "PRICE" and symbols
        /// ["A","B"] the UDF header is "PRICE:A,B"; null or empty symbols give just "PRICE".
        /// </summary>
        internal static IRestRequest AddDiagnosticHeaders(this IRestRequest request,
                                                          string functionName,
                                                          ICollection<string> symbols = null)
        {
            var diagnosticContextId = Guid.NewGuid().ToString();
            var xlUdf = symbols == null || !symbols.Any() ? functionName : functionName + ":" + string.Join(",", symbols);

            request.AddHeader(Constants.CorrelationIdHeader, diagnosticContextId);
            request.AddHeader(Constants.ExcelUdfHeader, xlUdf);
            return request;
        }

        #endregion

        #region Private

        private static IRestRequest AddOrUpdateParameterIfValueNotNullOrWhiteSpace(this IRestRequest request,
                                                                                   string parameterName,
                                                                                   string value)
        {
            // Only a null name throws; a blank value simply returns the request unchanged.
            if (parameterName == null)
            {
                throw new ArgumentNullException(nameof(parameterName));
            }

            return string.IsNullOrWhiteSpace(value) ? request : request.AddOrUpdateParameter(parameterName, value);
        }

        #endregion
    }
}
