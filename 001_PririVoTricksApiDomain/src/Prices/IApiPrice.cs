/*
 * Contract for a price assessment as the API serializes it. It covers the requested and assessment
 * dates, revision, low, mid and high, exchange contract details, forward curves, flags,
 * commentary, and changes against the previous assessment and against a year earlier. Each Order
 * value sets where a property appears in the JSON, and that need not follow declaration order.
 * Change figures come in absolute and proportion forms, and those against the previous assessment
 * each have a NonPreliminary variant.
 */
using System;
using System.Collections.Generic;
using PririVo.Tricks.Api.Domain.Converters;
using Fusion.Newtonsoft.Json.JsonConverters;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public interface IApiPrice
    {
        /// <summary>
        /// Emitted under the name date rather than the property name, and written date-only through
        /// DateConverter.
        /// </summary>
        [JsonProperty("date", Order = 10)]
        [JsonConverter(typeof(DateConverter))]
        DateTimeOffset RequestedDate { get; set; }

        [JsonProperty(Order = 20)]
        DateTimeOffset AssessmentDate { get; set; }

        /// <summary>
        /// Read-only and kept out of the JSON; the implementation returns the clock time of
        /// AssessmentDate with the offset dropped.
        /// </summary>
        [JsonIgnore]
        DateTime AssessmentDateWithoutOffset { get; }

        [JsonProperty(Order = 30)]
        int Revision { get; set; }

        [JsonProperty(Order = 40)]
        decimal Low { get; set; }

        [JsonProperty(Order = 50)]
        decimal Mid { get; set; }

        [JsonProperty(Order = 60)]
        decimal High { get; set; }

        /// <summary>
        /// Declared here but given order 95, so it is written after TradeLog (90) and before the
        /// change figures (100).
        /// </summary>
        [JsonProperty(Order = 95)]
        bool? AverageToDate { get; set; }

        /// <summary>
        /// Orders 63 to 66 place the exchange contract fields and the forward curves between High
        /// (60) and PreliminaryPrice (70).
        /// </summary>
        [JsonProperty(Order = 63)]
        string ExchangeContractCode { get; set; }

        [JsonProperty(Order = 64)]
        string ExchangeContractMonth { get; set; }

        [JsonProperty(Order = 65)]
        string ExchangeContractYear { get; set; }

        [JsonProperty(Order = 66)]
        IList<IApiForwardCurvePrice> ForwardCurves  { get; set; }

        [JsonProperty(Order = 70)]
        bool? PreliminaryPrice { get; set; }

        /// <summary>
        /// Obsolete and getter-only, so it can be written but never set from JSON; the
        /// implementation mirrors PreliminaryPrice.
        /// </summary>
        [Obsolete]
        [JsonProperty(Order = 71)]
        bool? AppraisalPrice { get; }

        [JsonProperty(Order = 80)]
        string PricingRationale { get; set; }

        [JsonProperty(Order = 90)]
        string TradeLog { get; set; }

        [JsonProperty(Order = 100)]
        decimal? LowChangeSincePrevious { get; set; }

        [JsonProperty(Order = 105)]
        decimal? LowChangeSincePreviousNonPreliminary { get; set; }

        /// <summary>
        /// Proportion figures pass 6 to RoundingJsonConverter, while the absolute change just above
        /// carries no converter on this contract.
        /// </summary>
        [JsonProperty(Order = 110)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? LowChangeSincePreviousProportion { get; set; }

        [JsonProperty(Order = 115)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? LowChangeSincePreviousNonPreliminaryProportion { get; set; }

        [JsonProperty(Order = 120)]
        decimal? MidChangeSincePrevious { get; set; }

        [JsonProperty(Order = 125)]
        decimal? MidChangeSincePreviousNonPreliminary { get; set; }

        [JsonProperty(Order = 130)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? MidChangeSincePreviousProportion { get; set; }

        [JsonProperty(Order = 135)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? MidChangeSincePreviousNonPreliminaryProportion { get; set; }

        [JsonProperty(Order = 140)]
        decimal? HighChangeSincePrevious { get; set; }

        [JsonProperty(Order = 145)]
        decimal? HighChangeSincePreviousNonPreliminary { get; set; }

        [JsonProperty(Order = 150)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? HighChangeSincePreviousProportion { get; set; }

        [JsonProperty(Order = 155)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? HighChangeSincePreviousNonPreliminaryProportion { get; set; }

        /// <summary>
        /// Kept out of the JSON; the flat ChangeSinceYearAgo properties that follow are what gets
        /// written.
        /// </summary>
        [JsonIgnore]
        IApiChangeYearAgo ChangeYearAgo { get; set; }

        [JsonProperty(Order = 160)]
        decimal? LowChangeSinceYearAgo { get; set; }

        [JsonProperty(Order = 170)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? LowChangeSinceYearAgoProportion { get; set; }

        [JsonProperty(Order = 180)]
        decimal? MidChangeSinceYearAgo { get; set; }

        [JsonProperty(Order = 190)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? MidChangeSinceYearAgoProportion { get; set; }

        [JsonProperty(Order = 200)]
        decimal? HighChangeSinceYearAgo { get; set; }

        [JsonProperty(Order = 210)]
        [JsonConverter(typeof(RoundingJsonConverter), 6)]
        decimal? HighChangeSinceYearAgoProportion { get; set; }

        [JsonProperty(Order = 220)]
        string AssessmentPeriod { get; set; }

        /// <summary>
        /// Returns a copy typed as the interface; the implementation determines how deep the copy
        /// goes.
        /// </summary>
        IApiPrice Clone();
    }
}
