using PririVo.Tricks.Api.Domain.Instruments;
using Fusion.Newtonsoft.Json.Attributes;
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// Prices for one instrument. FirstDate and LastDate are nullable, so they can be null when
    /// there are no prices.
    /// </summary>
    public class ApiInstrumentPrices : ApiInstrumentBase
    {
        /// <summary>The date for the first price returned in the Prices array</summary>
        /// <remarks> The date in ISO 8601 format </remarks>
        /// <example>2020-01-01T00:00:00+01:00</example>
        public DateTimeOffset? FirstDate { get; set; }

        /// <summary>The date for the last price returned in the Prices array</summary>
        /// <remarks> The date in ISO 8601 format </remarks>
        /// <example>2020-01-30T00:00:00+01:00</example>
        public DateTimeOffset? LastDate { get; set; }

        /// <summary>List of prices for the instrument</summary>
        [SerializeEmptyArray]
        public IEnumerable<IApiPrice> Prices { get; set; }

        /// <summary>Latest instrument forecast. Only available for some instruments.</summary>
        public ApiForecast Forecast { get; set; }

        /// <summary>Identifier of the exchange contract this instrument is based on. Only available for some instruments.</summary>
        public string ExchangeContract { get; set; }
    }
}
