/*
 * Instrument description returned by the API, adding to the Symbol it inherits. Product,
 * commodity, location, currency, unit of measure, incoterm and source each come as a trio of name,
 * Id and Uri. In each trio the name and Uri are marked as optional fields, while the Id carries no
 * such mark. The launch date, the collections and the forward-curve flag carry their own
 * serialization attributes below.
 */
using System;
using System.Collections.Generic;
using PririVo.Tricks.Api.Domain.Converters;
using Fusion.Newtonsoft.Json.Attributes;
using Fusion.Newtonsoft.Json.OptionalFields;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Instruments
{
    public class ApiInstrument : ApiInstrumentBase
    {
        [OptionalField]
        public string Product { get; set; }

        public string ProductId { get; set; }

        [OptionalField]
        public string ProductUri { get; set; }

        public string Description { get; set; }

        public string DescriptionShort { get; set; }

        [OptionalField]
        public string Commodity { get; set; }

        public string CommodityId { get; set; }

        [OptionalField]
        public string CommodityUri { get; set; }

        public string PriceType { get; set; }

        [OptionalField]
        public string LegacyCode { get; set; }

        [OptionalField]
        public string Location { get; set; }

        public string LocationId { get; set; }

        [OptionalField]
        public string LocationUri { get; set; }

        [OptionalField]
        public string Currency { get; set; }

        public string CurrencyId { get; set; }

        [OptionalField]
        public string CurrencyUri { get; set; }

        [OptionalField]
        public string UnitOfMeasure { get; set; }

        public string UnitOfMeasureId { get; set; }

        [OptionalField]
        public string UnitOfMeasureUri { get; set; }

        [OptionalField]
        public string Incoterm { get; set; }

        public string IncotermId { get; set; }

        [OptionalField]
        public string IncotermUri { get; set; }

        /// <summary>
        /// Written through DateConverter as yyyy-MM-dd, so its time and offset are dropped.
        /// </summary>
        [JsonConverter(typeof(DateConverter))]
        public DateTimeOffset? LaunchDate { get; set; }

        public string Frequency { get; set; }

        [OptionalField]
        public string Source { get; set; }

        public string SourceId { get; set; }

        [OptionalField]
        public string SourceUri { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Unlike the two optional collections below, this one is marked to be serialized even when
        /// it is empty.
        /// </summary>
        [SerializeEmptyArray]
        public ICollection<string> PriceCalculationTypeIds { get; set; }

        [OptionalField]
        public ICollection<string> PublicationIds { get; set; }

        [OptionalField]
        public ICollection<string> ForecastTypeIds { get; set; }

        [OptionalField]
        public string Footnote { get; set; }

        /// <summary>
        /// A plain bool that is marked optional, so it holds false when it is never set.
        /// </summary>
        [OptionalField]
        public bool HasForwardCurves { get; set; }

        public string ExchangeContract { get; set; }
    }
}
