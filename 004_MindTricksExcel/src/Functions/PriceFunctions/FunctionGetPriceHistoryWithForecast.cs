/*
 * Turns the raw price and forecast lists from the API into the date-keyed dictionaries and date
 * lists that the price-history-with-forecast function writes to the sheet. It applies the fill
 * setting and the hide-preliminary flag as it does so. The base class's GetData calls these four
 * hooks once for each symbol and stores what they return in that symbol's data. Its fill step then
 * reads that data.
 */
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Models.Requests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal class FunctionGetPriceHistoryWithForecast : FunctionGetPriceHistoryWithForecastBase
    {
        protected override string FunctionName { get; } = CommonValues.Functions.GetPriceHistoryWithForecastName;

        public FunctionGetPriceHistoryWithForecast(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache, requestQueue) { }

        protected override Dictionary<DateTimeOffset, IApiPrice> GetPriceData(List<IApiPrice> apiPrices, FillSetting settings, bool hidePreliminary = false)
        {
            // When preliminary prices are kept, every price is keyed by its own RequestedDate, so
            // two prices with the same RequestedDate make ToDictionary throw.
            if (!hidePreliminary)
            {
                return apiPrices.ToDictionary(price => price.RequestedDate);
            }

            if (settings == FillSetting.CarryForward)
            {
                // Fills gaps caused by preliminary prices by carrying the last known non-preliminary price forward.
                Dictionary<DateTimeOffset, IApiPrice> processedPrices = new Dictionary<DateTimeOffset, IApiPrice>();
                List<IApiPrice> nonPreliminaryPrices = apiPrices.Where(x => x.PreliminaryPrice != true).ToList();
                IApiPrice lastNonPreliminaryPrice = null;

                foreach (IApiPrice apiPrice in apiPrices)
                {
                    // If we've reached a new date, capture the last non-preliminary price from the previous date for "Carry Forward" filling (Preliminary price only).
                    if (apiPrice.PreliminaryPrice == true)
                    {
                        // A new search runs when nothing is remembered yet, or when the remembered
                        // price is not dated before this preliminary price's day. The search takes
                        // the first non-preliminary price dated earlier, in input list order, so
                        // the input order decides which earlier price is carried.
                        lastNonPreliminaryPrice = (lastNonPreliminaryPrice == null || !(lastNonPreliminaryPrice.RequestedDate < apiPrice.RequestedDate.Date))
                            ? nonPreliminaryPrices.Where(p => p.RequestedDate.Date < apiPrice.RequestedDate.Date).FirstOrDefault()
                            : lastNonPreliminaryPrice;

                        // With no earlier non-preliminary price, the preliminary date gets no
                        // entry at all.
                        if (lastNonPreliminaryPrice != null)
                        {
                            // The carried value is stored as a clone, and it is the clone that is
                            // re-dated to the preliminary date, so it appears under that date.
                            processedPrices[apiPrice.RequestedDate] = lastNonPreliminaryPrice.Clone();
                            processedPrices[apiPrice.RequestedDate].RequestedDate = apiPrice.RequestedDate;
                        }
                    }
                    else
                    {
                        processedPrices[apiPrice.RequestedDate] = apiPrice;
                    }
                }

                return processedPrices;
            }

            // Any other fill setting simply drops preliminary prices, which leaves their dates
            // without a price.
            return apiPrices
                .Where(p => p.PreliminaryPrice != true)
                .ToDictionary(price => price.RequestedDate);
        }

        protected override Dictionary<DateTime, IApiForecastPrice> GetForecastPriceData(List<IApiForecastPrice> apiPrices, FillSetting settings)
        {
            // Forecasts are keyed by calendar day with the time removed, so two forecasts on the
            // same day make ToDictionary throw.
            return apiPrices.ToDictionary(price => price.Date.Date);
        }

        protected override List<DateTime> GetDates(List<IApiPrice> apiPrices, List<DateTime> dates, FillSetting settings)
        {
            // For ValueOnly, the calendar dates that hold a preliminary price are removed, whether
            // or not hidePreliminary is set. For example, calendar [Mar 3, Mar 2, Mar 1] with a
            // preliminary Mar 3 gives [Mar 2, Mar 1]. Except also drops repeated dates, and a date
            // matches only if its time of day matches too.
            if (settings == FillSetting.ValueOnly)
            {
               List<DateTime> missingDates = apiPrices.Where(p => p.PreliminaryPrice == true)
                    .Select(price => price.RequestedDate.DateTime).ToList();

                return dates.Except(missingDates).ToList();
            }

            return dates;
        }

        protected override List<DateTime> GetForecastDates(List<IApiForecastPrice> forecastPrices)
        {
            // Forecast dates keep the forecast list's order, with their time removed.
            return forecastPrices.Select(x => x.Date.Date).ToList();
        }
    }
}
