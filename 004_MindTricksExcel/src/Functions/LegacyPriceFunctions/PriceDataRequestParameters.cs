/*
 * Adds a required, range-checked Date to the latest-price parameters and extends the cache key
 * with it, so each date of a symbol is cached separately.
 */
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;
using System;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class PriceDataRequestParameters : LatestPriceDataRequestParameters
    {
        public override string Symbol { get; set; }

        public override string Field { get; set; }

        [NotEmptyDateValidation()]
        [DateInRangeValidation(nameof(Date))]
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// The key is the inherited key plus the date part, so two calls for the same symbol on
        /// different days never share a result.
        /// </summary>
        public override string CacheKey => base.CacheKey + Date.Date.ToString();
    }
}
