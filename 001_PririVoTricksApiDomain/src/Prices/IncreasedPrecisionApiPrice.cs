/*
 * Concrete price model whose price figures pass Constants.PriceIncreasedPrecision (10) to
 * RoundingJsonConverter, the same argument slot that IApiPrice fills with 6 for proportions. Low,
 * mid, high and every absolute change figure carry that converter, while the proportion figures
 * carry none on this class. Forward curve items are read as
 * IncreasedPrecisionApiForwardCurvePrice, and Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using PririVo.Tricks.Api.Domain.Converters;
using Fusion.Newtonsoft.Json.JsonConverters;
using Fusion.Newtonsoft.Json.OptionalFields;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public class IncreasedPrecisionApiPrice : IApiPrice
    {
        public DateTimeOffset RequestedDate { get; set; }

        public DateTimeOffset AssessmentDate { get; set; }

        /// <summary>
        /// Returns the clock time of AssessmentDate with Kind Unspecified, not converted to UTC: an
        /// assessment at 10:00 with offset +02:00 gives 10:00, not 08:00.
        /// </summary>
        public DateTime AssessmentDateWithoutOffset { get { return AssessmentDate.DateTime; } }

        public int Revision { get; set; }

        /// <summary>
        /// Passes 10 to RoundingJsonConverter rather than PricePrecision (2); the same applies to
        /// Mid, High and the absolute change figures.
        /// </summary>
        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Low { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal Mid { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        public decimal High { get; set; }

        public bool? AverageToDate { get; set; }

        public string ExchangeContractCode { get; set; }

        public string ExchangeContractMonth { get; set; }

        public string ExchangeContractYear { get; set; }

        /// <summary>
        /// The list is typed by the interface, so each item is read and written through
        /// ConcreteTypeConverter as IncreasedPrecisionApiForwardCurvePrice, and JSON items become
        /// instances of that class.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(ConcreteTypeConverter<IncreasedPrecisionApiForwardCurvePrice>))]
        public IList<IApiForwardCurvePrice> ForwardCurves { get; set; }

        [OptionalField]
        public bool? PreliminaryPrice { get; set; }

        /// <summary>
        /// Has no setter of its own and returns PreliminaryPrice, so the two always match and
        /// reading JSON cannot set it separately.
        /// </summary>
        [Obsolete]
        [OptionalField]
        public bool? AppraisalPrice { get { return PreliminaryPrice; } }

        [OptionalField]
        public string PricingRationale { get; set; }

        [OptionalField]
        public string TradeLog { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? LowChangeSincePrevious { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? LowChangeSincePreviousNonPreliminary { get; set; }

        /// <summary>
        /// Carries no converter on this class, unlike the absolute change figures around it.
        /// </summary>
        [OptionalField]
        public decimal? LowChangeSincePreviousProportion { get; set; }

        [OptionalField]
        public decimal? LowChangeSincePreviousNonPreliminaryProportion { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? MidChangeSincePrevious { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? MidChangeSincePreviousNonPreliminary { get; set; }

        [OptionalField]
        public decimal? MidChangeSincePreviousProportion { get; set; }

        [OptionalField]
        public decimal? MidChangeSincePreviousNonPreliminaryProportion { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? HighChangeSincePrevious { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? HighChangeSincePreviousNonPreliminary { get; set; }

        [OptionalField]
        public decimal? HighChangeSincePreviousProportion { get; set; }

        [OptionalField]
        public decimal? HighChangeSincePreviousNonPreliminaryProportion { get; set; }

        /// <summary>
        /// Carries no attributes here; IApiPrice declares it with JsonIgnore.
        /// </summary>
        public IApiChangeYearAgo ChangeYearAgo { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? LowChangeSinceYearAgo { get; set; }

        [OptionalField]
        public decimal? LowChangeSinceYearAgoProportion { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? MidChangeSinceYearAgo { get; set; }

        [OptionalField]
        public decimal? MidChangeSinceYearAgoProportion { get; set; }

        [JsonConverter(typeof(RoundingJsonConverter), Constants.PriceIncreasedPrecision)]
        [OptionalField]
        public decimal? HighChangeSinceYearAgo { get; set; }

        [OptionalField]
        public decimal? HighChangeSinceYearAgoProportion { get; set; }

        [OptionalField]
        public string AssessmentPeriod { get; set; }

        /// <summary>
        /// MemberwiseClone copies value and string fields, but the copy shares the same
        /// ForwardCurves list and ChangeYearAgo object, so a change to either through one price
        /// shows in the other.
        /// </summary>
        public IApiPrice Clone()
        {
            return (IncreasedPrecisionApiPrice)MemberwiseClone();
        }
    }
}
