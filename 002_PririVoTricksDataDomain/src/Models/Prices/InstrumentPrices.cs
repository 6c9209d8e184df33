/*
 * Groups one symbol's prices with an optional date range, a calculation type and a forecast;
 * FirstDate and LastDate are plain properties, not derived from Prices.
 */
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    public class InstrumentPrices
    {
        public string Symbol { get; set; }
        public DateTimeOffset? FirstDate { get; set; }
        public DateTimeOffset? LastDate { get; set; }
        public IEnumerable<IPrice> Prices { get; set; }
        public string PriceCalculationType { get; set; }

        public Forecast Forecast { get; set; }
    }
}
