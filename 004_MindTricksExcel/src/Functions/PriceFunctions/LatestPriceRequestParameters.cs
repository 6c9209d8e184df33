using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    /// defines <see cref="LatestPriceRequestParameters" />
    /// </summary>
    internal class LatestPriceRequestParameters : RequestParameters
    {
        /// <summary>
        /// Unique instrument symbol
        /// </summary>
        [NotEmptyValidation(nameof(Symbol))]
        public virtual string Symbol { get; set; }

        /// <summary>
        /// Price Calculation Type filter value (actual, average, High, Low etc)
        /// </summary>
        public virtual string PriceCalculationType { get; set; }

        /// <summary>
        /// Field which will be displayed as calculation output
        /// </summary>
        [NotEmptyValidation(nameof(Field))]
        public virtual string Field { get; set; }

        /// <summary>
        /// Price currency target, the received price will be calculated to the target currency
        /// </summary>
        public string TargetCurrency { get; set; }

        /// <summary>
        /// Unit of Measure target, the received price will be calculated to the target UoM
        /// </summary>
        public string TargetUnitOfMeasure { get; set; }

        /// <inheritdoc />
        public override string CacheKey => string.Join("|", base.CacheKey,
            Symbol,
            PriceCalculationType,
            TargetCurrency,
            TargetUnitOfMeasure);
    }
}
