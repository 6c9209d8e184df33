using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    ///     defines <see cref="PriceCalculationTypeRequestParameters" />
    /// </summary>
    internal class PriceCalculationTypeRequestParameters : RequestParameters
    {
        /// <summary>Unique instrument symbol</summary>
        [NotEmptyValidation(nameof(Symbol))]
        public string Symbol { get; set; }

        /// <summary>Direction to fill cells, vertical or horizontal</summary>
        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        /// <inheritdoc />
        public override string CacheKey => base.CacheKey + Symbol;
    }
}
