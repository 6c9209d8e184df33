/*
 * Builds price history without preliminary prices. With CarryForward, each preliminary day is
 * filled with an earlier non-preliminary price re-dated to that day, and a day with no earlier
 * final price gets no entry. With ValueOnly, preliminary days are also removed from the calendar,
 * so they produce no rows. Any other setting drops preliminary prices but keeps their dates, which
 * leaves those rows empty.
 */
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Models.Requests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mind.Tricks.Excel.Functions.PriceFunctions;

internal class FunctionGetPriceHistoryNonPreliminary(ApiCache apiCache, ApiRequestQueue requestQueue) : FunctionGetPriceHistoryBase(apiCache, requestQueue)
{
    protected override string FunctionName { get; } = CommonValues.Functions.GetPriceHistoryNonPreliminaryName;

    protected override Dictionary<DateTimeOffset, IApiPrice> GetPriceData(List<IApiPrice> apiPrices, FillSetting settings)
    {
        if (settings == FillSetting.CarryForward)
        {
            var dataPrices = new Dictionary<DateTimeOffset, IApiPrice>();
            // PreliminaryPrice is nullable, so != true keeps both null and false as final prices.
            var nonPreliminaryPrices = apiPrices.Where(x => x.PreliminaryPrice != true).ToList();
            IApiPrice price = null;

            foreach (var apiPrice in apiPrices)
            {
                if (apiPrice.PreliminaryPrice == true)
                {
                    // Reuses the last carried price while it is dated before the current day.
                    // Otherwise it takes the first non-preliminary price, in list order, that is
                    // dated before this day.
                    price = price is not null && price.RequestedDate < apiPrice.RequestedDate.Date
                        ? price
                        : nonPreliminaryPrices.Where(p => p.RequestedDate.Date < apiPrice.RequestedDate.Date).FirstOrDefault();

                    if (price is not null)
                    {
                        // The clone is re-dated to the preliminary day so that it is stored under
                        // that row's key.
                        dataPrices[apiPrice.RequestedDate] = price.Clone();
                        dataPrices[apiPrice.RequestedDate].RequestedDate = apiPrice.RequestedDate;
                    }
                }
                else
                {
                    dataPrices[apiPrice.RequestedDate] = apiPrice;
                }
            }
            return dataPrices;
        }
        else
        {
            return apiPrices.Where(p => p.PreliminaryPrice != true).ToDictionary(price => price.RequestedDate);
        }
    }

    protected override List<DateTime> GetDates(List<IApiPrice> apiPrices, List<DateTime> dates, FillSetting settings)
    {
        if (settings == FillSetting.ValueOnly)
        {
            // RequestedDate.DateTime drops the offset, so these values can be compared with the
            // calendar's DateTime values in Except.
            var preliminaryPricesDates = apiPrices.Where(p => p.PreliminaryPrice == true).Select(price => price.RequestedDate.DateTime).ToList();
            return [.. dates.Except(preliminaryPricesDates)];
        }
        else
        {
            return dates;
        }
    }
}
