/*
 * Contract for one point on a forward curve: forward code and month, low, mid and high, exchange
 * contract details, then nullable changes since the previous value. The Order values fix the JSON
 * output order. The gaps between them, such as 70 to 100, let a property be inserted without
 * renumbering the others.
 */
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public interface IApiForwardCurvePrice
    {
        [JsonProperty(Order = 10)]
        string ForwardCode { get; set; }

        [JsonProperty(Order = 15)]
        string ForwardMonth { get; set; }

        [JsonProperty(Order = 20)]
        decimal Low { get; set; }

        [JsonProperty(Order = 30)]
        decimal Mid { get; set; }

        [JsonProperty(Order = 40)]
        decimal High { get; set; }

        [JsonProperty(Order = 50)]
        string ExchangeContractCode { get; set; }

        [JsonProperty(Order = 60)]
        string ExchangeContractMonth { get; set; }

        [JsonProperty(Order = 70)]
        string ExchangeContractYear { get; set; }

        [JsonProperty(Order = 100)]
        decimal? LowChangeSincePrevious { get; set; }

        [JsonProperty(Order = 110)]
        decimal? MidChangeSincePrevious { get; set; }

        [JsonProperty(Order = 120)]
        decimal? HighChangeSincePrevious { get; set; }
    }
}
