/*
 * Holds one forecast point: a date plus low, mid and high prices. When written to JSON,
 * RoundingJsonConverter rounds each price to Constants.PricePrecision. The prices are virtual, so
 * a subclass can change how they are read or set.
 */
using Fusion.Newtonsoft.Json.JsonConverters;
using Newtonsoft.Json;
using System;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public class ApiForecastPrice : IApiForecastPrice
    {
        /// <summary>The forecast date</summary>
        public DateTimeOffset Date { get; set; }

        /// <summary>The low price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        public virtual decimal Low { get; set; }

        /// <summary>The mid price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        public virtual decimal Mid { get; set; }

        /// <summary>The high price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        public virtual decimal High { get; set; }
    }
}
