/*
 * Fetches price history for one or more symbols and writes it into the worksheet around the
 * calling cell. GetData asks the request queue for each symbol's prices and calendar, then for its
 * instrument, and builds PriceHistoryData through the subclass hooks GetDates and GetPriceData.
 * The first error stops the loop and is returned instead of data. FillMacro turns that data into
 * view models: one symbol gives one row per calendar date, and several symbols give one row per
 * distinct date, with an entry for each symbol. Headers and values are written inside a
 * loop-protected action keyed to the caller cell, and the first requested field is returned as the
 * cell's own value.
 */
using ExcelDna.Integration;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Cache;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mind.Tricks.Excel.Functions.PriceFunctions;

internal abstract class FunctionGetPriceHistoryBase(ApiCache apiCache, ApiRequestQueue requestQueue) : ExcelMultipleFunctionBase<PriceHistoryRequestParameters, PriceHistoryData>(apiCache)
{
    /// <summary>
    /// Queue through which GetData sends every price and instrument lookup.
    /// </summary>
    protected readonly ApiRequestQueue _requestQueue = requestQueue;

    protected override object FillMacro(ExcelReference caller, PriceHistoryRequestParameters parameters, IDictionary<string, PriceHistoryData> listOfPrices)
    {
        // Single-symbol path: each date in the symbol's calendar gives one row, with a date-only
        // view model where no price exists.
        if (listOfPrices.Count == 1)
        {
            var kvp = listOfPrices.First();

            PriceHistoryData prices = kvp.Value;
            // Dates are stored newest first, so ascending order reverses them, e.g. [d3, d2, d1]
            // becomes [d1, d2, d3].
            var orderedDates = parameters.Order == Order.Descending
                ? prices.DatesInDescOrder
                : [.. ReverseOrder(prices.DatesInDescOrder)];

            var priceWithDetailsSorted = new List<PriceViewModel>(prices.DatesInDescOrder.Count);
            foreach (var date in orderedDates)
                priceWithDetailsSorted.Add(prices.Prices.TryGetValue(date, out var price)
                    ? new PriceViewModel(price, prices.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure)
                    : new PriceViewModel(date));

            ExcelFillHelper.ExecuteWithLoopProtection(
            () =>
                {
                    // The header row leaves out the first requested field, which is the value the
                    // method returns to the caller cell.
                    ExcelFillHelper.InsertHeaders(caller, parameters.RequestedFields.AsSpan(1), parameters.Direction);
                    ExcelFillHelper.InsertValues(caller, parameters.RequestedFields, priceWithDetailsSorted, parameters.Direction);
                },
            parameters.GetCellBoundUniqueKey(caller));

            return parameters.RequestedFields[0];
        }

        // Multi-symbol path: row dates are the de-duplicated union of all symbols' dates. Their
        // order here does not matter, because the rows are sorted again after they are filled.
        IEnumerable<DateTime> commonDates = parameters.Order == Order.Descending
            ? listOfPrices.SelectMany(x => x.Value.DatesInDescOrder).Distinct()
            : ReverseOrder(listOfPrices.SelectMany(x => x.Value.DatesInDescOrder)).Distinct();

        if (parameters.PriceCalculationType is CommonValues.PriceCalculationTypeMonthlyAverage or CommonValues.PriceCalculationTypeQuarterlyAverage or CommonValues.PriceCalculationTypeYearlyAverage)
        {
            // For monthly, quarterly or yearly averages, each date maps to its month end and
            // duplicates are dropped, so there is one row per month end.
            commonDates = commonDates.Select(x => x.TruncateToMonthEnd()).Distinct();
        }

        var priceRows = new Dictionary<DateTime, List<PriceViewModel>>();

        foreach (var kvp in listOfPrices)
        {
            PriceHistoryData prices = kvp.Value;

            foreach (var date in commonDates)
            {
                if (!priceRows.ContainsKey(date))
                {
                    priceRows[date] = [];
                }

                // For averages, the symbol's first price in the same month is taken, in dictionary
                // enumeration order. Otherwise only an exact date match counts. When no key
                // matches, FirstOrDefault returns a default pair whose Value is null.
                var price = parameters.PriceCalculationType is CommonValues.PriceCalculationTypeMonthlyAverage or CommonValues.PriceCalculationTypeQuarterlyAverage or CommonValues.PriceCalculationTypeYearlyAverage
                ? prices.Prices.FirstOrDefault(x => x.Key.TruncateToMonthEnd() == date.TruncateToMonthEnd()).Value
                : prices.Prices.ContainsKey(date) ? prices.Prices[date] : null;

                if (price is not null)
                {
                    priceRows[date].Add(new PriceViewModel(price, prices.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                    // A non-null assessment period is copied to every entry already in the row, so
                    // all the symbols in that row share it.
                    if (price.AssessmentPeriod != null)
                    {
                        foreach (var p in priceRows[date])
                        {
                            p.Period = price.AssessmentPeriod;
                        }
                    }
                }
                else
                {
                    // A placeholder for a symbol with no price on this date takes the period of an
                    // earlier entry in the row, if there is one.
                    priceRows[date].Add(new PriceViewModel(date) { Period = (priceRows[date].FirstOrDefault(x => x.Period != null))?.Period });
                }
            }
        }

        // Rows are sorted newest first, reversed for ascending order, and copied into a new
        // dictionary in that sequence.
        priceRows = parameters.Order == Order.Descending
            ? priceRows.OrderByDescending(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
            : ReverseOrder(priceRows.OrderByDescending(kvp => kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        // Header repeats follow the longest row; with no rows at all each instrument still gets its
        // headers.
        var instrumentCount = priceRows.Values.OrderByDescending(list => list.Count)
                        .FirstOrDefault()?.Count ?? listOfPrices.Count;
        // Value fields repeat once for each entry in the widest row. For example, fields [Date,
        // Price, Volume] with 3 symbols give Price, Volume, Price, Volume, Price, Volume.
        string[] headers =
           Enumerable.Repeat(parameters.RequestedFields.Where(x => x != "Date" && x != "Period"), instrumentCount).SelectMany(arr => arr).ToArray();
        // Date is added only once, at the front.
        if (parameters.RequestedFields.Contains("Date"))
        {
            string[] newHeaders = new string[headers.Length + 1];
            newHeaders[0] = "Date";
            Array.Copy(headers, 0, newHeaders, 1, headers.Length);
            headers = newHeaders;
        }
        // Period goes before or after Date as they were requested, the order in which their values
        // are written, then the value fields.
        if (parameters.RequestedFields.Contains("Period"))
        {
            // For example, [Date, Period, Price] gives Date, Period, Price, while [Period, Date,
            // Price] gives Period, Date, Price. Without Date, periodIndex is 0.
            var periodIndex = headers.FirstOrDefault() == "Date" && Array.IndexOf(parameters.RequestedFields, "Date") < Array.IndexOf(parameters.RequestedFields, "Period") ? 1 : 0;
            string[] newHeaders = new string[headers.Length + 1];
            Array.Copy(headers, 0, newHeaders, 0, periodIndex);
            newHeaders[periodIndex] = "Period";
            Array.Copy(headers, periodIndex, newHeaders, periodIndex + 1, headers.Length - periodIndex);
            headers = newHeaders;
        }

        ExcelFillHelper.ExecuteWithLoopProtection(
            () =>
            {
                // As in the single-symbol path, the first header is left out of the inserted row.
                ExcelFillHelper.InsertHeaders(caller, headers.AsSpan(1), parameters.Direction);
                ExcelFillHelper.InsertValuesMultiplePrices(caller, parameters.RequestedFields, priceRows, parameters.Direction);
            },
        parameters.GetCellBoundUniqueKey(caller));

        return parameters.RequestedFields[0];
    }

    protected override async Task<(IDictionary<string, PriceHistoryData>, object)> GetData(PriceHistoryRequestParameters parameters)
    {
        var data = new Dictionary<string, PriceHistoryData>();
        // Symbols are fetched one at a time, in order. The first failure returns its message and
        // discards any data gathered so far.
        foreach (var symbol in parameters.Symbols)
        {
            var (apiPrices, calendar, noPricesErrorMessage) = await _requestQueue.AddPriceHistoryRequestAsync(FunctionName, symbol, parameters.StartDate, parameters.EndDate, parameters.FillSetting, parameters.PriceCalculationType, parameters.TargetCurrency, parameters.TargetUnitOfMeasure);

            if (noPricesErrorMessage is not null)
                return (null, noPricesErrorMessage);

            var (instrument, noInstrumentError) = await _requestQueue.AddInstrumentRequest(symbol, FunctionName);

            if (noInstrumentError is not null)
                return (null, noInstrumentError);

            // Calendar dates are sorted newest first before the subclass filters them, which
            // FillMacro's use of DatesInDescOrder relies on. A repeated symbol overwrites its
            // earlier entry.
            data[symbol] = new PriceHistoryData
            {
                DatesInDescOrder = GetDates(apiPrices, [.. calendar.Dates.OrderByDescending(date => date)], parameters.FillSetting),
                Instrument = instrument,
                Prices = GetPriceData(apiPrices, parameters.FillSetting)
            };
        }
        return (data, null);
    }

    protected abstract Dictionary<DateTimeOffset, IApiPrice> GetPriceData(List<IApiPrice> apiPrices, FillSetting settings);

    protected abstract List<DateTime> GetDates(List<IApiPrice> apiPrices, List<DateTime> dates, FillSetting settings);

    /// <summary>
    /// Yields elements from back to front. For a non-list source, Count() and ElementAt() enumerate
    /// the source again for each element.
    /// </summary>
    internal static IEnumerable<T> ReverseOrder<T>(IEnumerable<T> list)
    {
        for (var i = list.Count() - 1; i >= 0; i--)
            yield return list.ElementAt(i);
    }
}
