/*
 * Parameters for functions that list an instrument's available conversions: a required non-empty
 * symbol, a direction, and a subclass-supplied reference data type and cache key for the shared
 * conversions map.
 */
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;
using System.ComponentModel.DataAnnotations;
using PririVo.Tricks.Data.Domain.Models.References;

namespace Mind.Tricks.Excel.Functions
{
    internal abstract class AvailableConversionsParameters : RequestParameters
    {
        [NotEmptyValidation(nameof(Symbol))]
        public string Symbol { get; set; }

        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        public abstract string AvailableConversionsCacheKey { get; }

        /// <summary>
        /// Adding Symbol gives each symbol its own cached result, while
        /// AvailableConversionsCacheKey stays shared across symbols.
        /// </summary>
        public override string CacheKey => base.CacheKey + Symbol;

        public abstract ReferenceDataType ReferenceDataType { get; }
    }
}
