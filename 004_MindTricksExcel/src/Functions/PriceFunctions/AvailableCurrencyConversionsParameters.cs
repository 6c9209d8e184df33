/*
 * Supplies the currency settings for available-conversion lookups: the currency conversions cache
 * key from CommonValues, with ReferenceDataType left at its enum default value.
 */
using PririVo.Tricks.Data.Domain.Models.References;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal class AvailableCurrencyConversionsParameters : AvailableConversionsParameters
    {
        /// <inheritdoc />
        public override ReferenceDataType ReferenceDataType { get; }

        /// <inheritdoc />
        public override string AvailableConversionsCacheKey { get; } = CommonValues.AllAvailableCurrencyConversionsKey;
    }
}
