/*
 * Keeps every returned price, keyed by its requested date, and passes the calendar dates through
 * unchanged to the shared price-history flow.
 */
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Models.Requests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mind.Tricks.Excel.Functions.PriceFunctions;

internal class FunctionGetPriceHistory(ApiCache apiCache, ApiRequestQueue requestQueue) : FunctionGetPriceHistoryBase(apiCache, requestQueue)
{
    protected override string FunctionName { get; } = CommonValues.Functions.GetPriceHistoryName;

    protected override Dictionary<DateTimeOffset, IApiPrice> GetPriceData(List<IApiPrice> apiPrices, FillSetting settings)
    {
        // ToDictionary throws ArgumentException if two prices share a RequestedDate.
        return apiPrices.ToDictionary(price => price.RequestedDate);
    }

    protected override List<DateTime> GetDates(List<IApiPrice> apiPrices, List<DateTime> dates, FillSetting settings)
    {
        // Every calendar date becomes a row, including days without a price, which get date-only
        // view models.
        return dates;
    }
}
