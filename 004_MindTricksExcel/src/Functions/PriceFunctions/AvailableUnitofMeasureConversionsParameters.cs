/*
 * Supplies the unit-of-measure settings for available-conversion lookups: the unit-of-measure
 * conversions cache key from CommonValues and the reference data type UnitOfMeasure.
 */
using PririVo.Tricks.Data.Domain.Models.References;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal class AvailableUnitofMeasureConversionsParameters : AvailableConversionsParameters
    {
        /// <inheritdoc />
        public override string AvailableConversionsCacheKey { get; } = CommonValues.AllAvailableUnitofMeasureConversionsKey;

        /// <inheritdoc />
        public override ReferenceDataType ReferenceDataType { get; } = ReferenceDataType.UnitOfMeasure;
    }
}
