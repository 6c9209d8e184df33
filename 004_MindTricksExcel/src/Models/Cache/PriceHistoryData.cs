/*
 * Field-only containers pairing an instrument with its prices keyed by DateTimeOffset and a list
 * of dates; the second adds forecast prices keyed by DateTime. Nothing here enforces the
 * descending order.
 */
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using System;
using System.Collections.Generic;

namespace Mind.Tricks.Excel.Models.Cache
{
    public class PriceHistoryData
    {
        public List<DateTime> DatesInDescOrder;
        public ApiInstrument Instrument;
        public Dictionary<DateTimeOffset, IApiPrice> Prices;

        public PriceHistoryData() { }
    }

    class PriceHistoryDataWithForecast
    {
        public List<DateTime> DatesInDescOrder;
        public ApiInstrument Instrument;
        public Dictionary<DateTimeOffset, IApiPrice> Prices;
        public Dictionary<DateTime, IApiForecastPrice> ForecastPrices;
    }
}
