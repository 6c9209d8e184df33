using Fusion.Newtonsoft.Json.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// Forecast for one instrument; PublicationDate goes through UtcDateTimeConverter, and an empty
    /// price list is still written as an array.
    /// </summary>
    public class ApiForecast
    {
        /// <summary>The instrument symbol</summary>
        public string Symbol { get; set; }

        /// <summary>The price version</summary>
        public int Version { get; set; }

        /// <summary>
        /// The publication date of the instrument forecast.
        /// </summary>
        [JsonConverter(typeof(Converters.UtcDateTimeConverter))]
        public DateTimeOffset PublicationDate { get; set; }

        /// <summary>
        /// The array containing the forecast prices
        /// </summary>
        [SerializeEmptyArray]
        public IEnumerable<IApiForecastPrice> ForecastPrices { get; set; }
    }
}
