/*
 * Contract for a forecast price: a timestamp written through UtcDateTimeConverter, then low, mid
 * and high, emitted in that order by the Order values.
 */
using System;
using PririVo.Tricks.Api.Domain.Converters;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public interface IApiForecastPrice
    {
        [JsonProperty(Order = 10)]
        [JsonConverter(typeof(UtcDateTimeConverter))]
        DateTimeOffset Date { get; set; }

        [JsonProperty(Order = 20)]
        decimal Low { get; set; }

        [JsonProperty(Order = 30)]
        decimal Mid { get; set; }

        [JsonProperty(Order = 40)]
        decimal High { get; set; }
    }
}
