using PririVo.Tricks.Api.Domain.Converters;
using Fusion.Newtonsoft.Json.OptionalFields;
using Fusion.Newtonsoft.Json.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// One price point. The absolute change fields round to 2 places, for example 3.456 is written
    /// as 3.46; the Proportion fields are written unrounded.
    /// </summary>
    public class ApiPrice : IApiPrice
    {
        /// <summary>Date that was requested</summary>
        public DateTimeOffset RequestedDate { get; set; }

        /// <summary>Date that is relevant to the price.</summary>
        /// <remarks>
        ///   The property can be used in different contexts. You will find some examples below:
        ///
        ///    - For MET prices it is the LME closing date that the price was assessed against.
        ///    - For FO prices it is the date the price was assessed on.
        ///    - For forward curve prices it is the value month, meaning the first day of the month.
        ///    - For forecast prices it is the first day of the forward period.
        /// </remarks>
        public DateTimeOffset AssessmentDate { get; set; }

        /// <summary> Date that is relevant to the price without offset. </summary>
        public DateTime AssessmentDateWithoutOffset => AssessmentDate.DateTime;

        /// <summary>Price revision</summary>
        public int Revision { get; set; }

        /// <summary>Low price</summary>
        public virtual decimal Low { get; set; }

        /// <summary>Mid price</summary>
        public virtual decimal Mid { get; set; }

        /// <summary>High price</summary>
        public virtual decimal High { get; set; }

        /// <summary>Identifier of the exchange contract this price is based on. Only available for some instruments.</summary>
        public string ExchangeContractCode { get; set; }

        /// <summary>Forward month of the exchange contract this price is based on. Only available for some instruments.</summary>
        public string ExchangeContractMonth { get; set; }

        /// <summary>Forward year of the exchange contract this price is based on. Only available for some instruments.</summary>
        public string ExchangeContractYear { get; set; }

        /// <summary>The forward curve information.</summary>
        /// <remarks>
        ///   Only available for forward curve instruments.
        /// </remarks>
        [JsonProperty(ItemConverterType = typeof(ConcreteTypeConverter<ApiForwardCurvePrice>))]
        public virtual IList<IApiForwardCurvePrice> ForwardCurves { get; set; }

        /// <summary>If true it indicates provisional or appraisal quote </summary>
        [OptionalField]
        public bool? PreliminaryPrice { get; set; }

        /// <summary>
        /// Kept as an alias that always mirrors PreliminaryPrice; it cannot be set on its own.
        /// </summary>
        [Obsolete]
        [OptionalField]
        public bool? AppraisalPrice => PreliminaryPrice;

        /// <summary>
        /// Optional text field, left out of the output when not set.
        /// </summary>
        [OptionalField]
        public string PricingRationale { get; set; }

        /// <summary>
        /// Optional text field, left out of the output when not set.
        /// </summary>
        [OptionalField]
        public string TradeLog { get; set; }

        /// <summary>Change in the low price, against the price as it was before said low price was published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? LowChangeSincePrevious { get; set; }

        /// <summary>Change in the low price, against the previous non-preliminary low price published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? LowChangeSincePreviousNonPreliminary { get; set; }


        /// <summary>Change in the low price, against the price as it was before said low price was published - in percents</summary>
        [OptionalField]
        public decimal? LowChangeSincePreviousProportion { get; set; }

        /// <summary>Change in the low price, against the previous non-preliminary low price published - in percents</summary>
        [OptionalField]
        public decimal? LowChangeSincePreviousNonPreliminaryProportion { get; set; }

        /// <summary>Change in the mid price, against the price as it was before said mid price was published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? MidChangeSincePrevious { get; set; }

        /// <summary>Change in the mid price, against the previous non-preliminary mid price published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? MidChangeSincePreviousNonPreliminary { get; set; }

        /// <summary>Change in the mid price, against the price as it was before said mid price was published - in percents</summary>
        [OptionalField]
        public decimal? MidChangeSincePreviousProportion { get; set; }

        /// <summary>Change in the mid price, against the previous non-preliminary mid price published - in percents</summary>
        [OptionalField]
        public decimal? MidChangeSincePreviousNonPreliminaryProportion { get; set; }

        /// <summary>Change in the high price, against the price as it was before said high price was published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? HighChangeSincePrevious { get; set; }

        /// <summary>Change in the high price, against the previous non-preliminary high price published.</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public virtual decimal? HighChangeSincePreviousNonPreliminary { get; set; }

        /// <summary>Change in the high price, against the price as it was before said high price was published - in percents</summary>
        [OptionalField]
        public decimal? HighChangeSincePreviousProportion { get; set; }

        /// <summary>Change in the high price, against the previous non-preliminary high price published - in percents</summary>
        [OptionalField]
        public decimal? HighChangeSincePreviousNonPreliminaryProportion { get; set; }
        
        /// <summary>Change in the prices against a year ago</summary>
        public IApiChangeYearAgo ChangeYearAgo { get; set; }

        /// <summary>Change in the low price if the asking date is fixed</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public decimal? LowChangeSinceYearAgo { get; set; }

        /// <summary>Change in the low price if asking date is not fixed - in percents</summary>
        [OptionalField]
        public decimal? LowChangeSinceYearAgoProportion { get; set; }

        /// <summary>Change in the mid price if the asking date is fixed</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public decimal? MidChangeSinceYearAgo { get; set; }

        /// <summary>Change in the mid price if asking date is not fixed - in percents</summary>
        [OptionalField]
        public decimal? MidChangeSinceYearAgoProportion { get; set; }

        /// <summary>Change in the high price if the asking date is fixed</summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PricePrecision)]
        [OptionalField]
        public decimal? HighChangeSinceYearAgo { get; set; }

        /// <summary>Change in the high price if asking date is not fixed - in percents</summary>
        [OptionalField]
        public decimal? HighChangeSinceYearAgoProportion { get; set; }

        /// <summary>The period that is covered by the average prices</summary>
        [OptionalField]
        public string AssessmentPeriod { get; set; }

        /// <summary>
        /// Shallow copy: ForwardCurves and ChangeYearAgo stay shared with the original, so changing
        /// them through the clone also changes the source.
        /// </summary>
        public IApiPrice Clone() => (ApiPrice)MemberwiseClone();

        /// <summary>
        /// Defaults to false rather than null, so it is set unless cleared.
        /// </summary>
        public bool? AverageToDate { get; set; } = false;
    }
}
