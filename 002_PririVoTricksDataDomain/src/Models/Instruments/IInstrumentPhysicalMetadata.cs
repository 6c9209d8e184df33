/*
 * Read-only description of a physical instrument, extending the common Symbol with reference
 * attributes and publication details. Commodity, currency, incoterm, location, product, source and
 * unit of measure each come as display text, Id and Uri, paralleling the Description, Id and Uri
 * members of ReferenceData.
 */
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.Instruments
{
    public interface IInstrumentPhysicalMetadata : IInstrumentCommonMetadata
    {
        string Commodity { get; }
        string CommodityId { get; }
        string CommodityUri { get; }
        // The preferred currency for displaying prices for this instrument
        string Currency { get; }
        string CurrencyId { get; }
        string CurrencyUri { get; }
        string Description { get; }
        string DescriptionShort { get; }
        string Frequency { get; }
        string Incoterm { get; }
        string IncotermId { get; }
        string IncotermUri { get; }
        /// <summary>
        /// Nullable, so an instrument may have no launch date.
        /// </summary>
        DateTimeOffset? LaunchDate { get; }
        string LegacyCode { get; }
        string Location { get; }
        string LocationId { get; }
        string LocationUri { get; }
        string PriceType { get; }
        string Product { get; }
        string ProductId { get; }
        string ProductUri { get; }
        /// <summary>
        /// Getter-only, yet an ICollection still lets callers add or remove items unless the
        /// implementation returns a read-only one.
        /// </summary>
        ICollection<string> PriceCalculationTypeIds { get; }
        string Source { get; }
        string SourceId { get; }
        string SourceUri { get; }
        string Status { get; }
        // The preferred UoM for displaying prices for this instrument
        string UnitOfMeasure { get; }
        string UnitOfMeasureId { get; }
        string UnitOfMeasureUri { get; }
        ICollection<string> PublicationIds { get; }
        bool IsPublic { get; }
        string Footnote { get; }
        bool HasForwardCurves { get; }
    }
}
