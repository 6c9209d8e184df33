/*
 * One versioned publication of forecast prices for an instrument symbol, with its publication
 * date.
 */
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    public class Forecast
    {
        public string Symbol { get; set; }
        public int Version { get; set; }
        public DateTimeOffset PublicationDate { get; set; }

        public IEnumerable<ForecastPrice> ForecastPrices { get; set; }
    }
}
