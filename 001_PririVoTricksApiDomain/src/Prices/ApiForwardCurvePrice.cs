using Fusion.Newtonsoft.Json.OptionalFields;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// Values here have no rounding converter and are written as stored; the IncreasedPrecision
    /// variant rounds them to 10 places.
    /// </summary>
    public class ApiForwardCurvePrice : IApiForwardCurvePrice
    {
        /// <summary>The forward curve contract code</summary>
        public string ForwardCode { get; set; }

        /// <summary>The forward curve contract month</summary>
        public string ForwardMonth { get; set; }

        /// <summary>Low Price</summary>
        public virtual decimal Low { get; set; }

        /// <summary>Mid Price</summary>
        public virtual decimal Mid { get; set; }

        /// <summary>High Price</summary>
        public virtual decimal High { get; set; }

        /// <summary>
        /// Exchange contract identifiers for this curve point, kept as strings.
        /// </summary>
        public string ExchangeContractCode { get; set; }
        public string ExchangeContractMonth { get; set; }
        public string ExchangeContractYear { get; set; }

        /// <summary>The low change since published value</summary>
        [OptionalField]
        public decimal? LowChangeSincePrevious { get; set; }

        /// <summary>The mid change since published value</summary>
        [OptionalField]
        public decimal? MidChangeSincePrevious { get; set; }

        /// <summary>The high change since published value</summary>
        [OptionalField]
        public decimal? HighChangeSincePrevious { get; set; }
    }
}
