using System;
using Mind.Tricks.Excel.Functions.Validation;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    /// defines <see cref="PriceRequestParameters" />
    /// </summary>
    internal class PriceRequestParameters : LatestPriceRequestParameters
    {
        /// <inheritdoc/>
        public override string Symbol { get; set; }

        /// <inheritdoc/>
        public override string Field { get; set; }

        /// <summary>
        /// Date for which price should be retrieved
        /// </summary>
        [NotEmptyDateValidation]
        [DateInRangeValidation(nameof(Date))]
        public DateTimeOffset Date { get; set; }

        /// <inheritdoc />
        public override string CacheKey => base.CacheKey + Date.Date.ToString();
    }
}
