/*
 * Same shape as ApiForecastPrice, but JSON output rounds the prices to
 * Constants.PriceIncreasedPrecision and the prices are not virtual. Both types implement
 * IApiForecastPrice, so either can fill ApiForecast.ForecastPrices.
 */
using Fusion.Newtonsoft.Json.JsonConverters;
using Newtonsoft.Json;
using System;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public class IncreasedPrecisionApiForecastPrice: IApiForecastPrice
    {
        /// <summary>The forecast date</summary>
        public DateTimeOffset Date { get; set; }

        /// <summary>The low price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Low { get; set; }

        /// <summary>The mid price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Mid { get; set; }

        /// <summary>The high price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal High { get; set; }
    }
}
