using Fusion.Newtonsoft.Json.JsonConverters;
using Fusion.Newtonsoft.Json.OptionalFields;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// Forward curve point with prices and changes rounded to 10 decimal places.
    /// </summary>
    public class IncreasedPrecisionApiForwardCurvePrice: IApiForwardCurvePrice
    {
        /// <summary>The forward curve contract code</summary>
        public string ForwardCode { get; set; }

        /// <summary>The forward curve contract month in the following format: "MMM YY"</summary>
        public string ForwardMonth { get; set; }

        /// <summary>The low price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Low { get; set; }

        /// <summary>The mid price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Mid { get; set; }

        /// <summary>The high price</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal High { get; set; }
        /// <summary>
        /// Exchange contract identifiers for this point, with no rounding or optional handling
        /// applied.
        /// </summary>
        public string ExchangeContractCode { get; set; }
        public string ExchangeContractMonth { get; set; }
        public string ExchangeContractYear { get; set; }

        /// <summary>The low change since published value</summary>
        [OptionalField]
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal? LowChangeSincePrevious { get; set; }

        /// <summary>The mid change since published value</summary>
        [OptionalField]
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal? MidChangeSincePrevious { get; set; }

        /// <summary>The high change since published value</summary>
        [OptionalField]
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal? HighChangeSincePrevious { get; set; }
    }
}
