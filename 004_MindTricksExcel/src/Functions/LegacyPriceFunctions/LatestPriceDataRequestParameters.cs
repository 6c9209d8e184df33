/*
 * Parameters for the latest-price function: Symbol and Field must both be non-empty. CacheKey
 * appends only Symbol, so cells asking different fields of one symbol share one cached response.
 */
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class LatestPriceDataRequestParameters : RequestParameters
    {
        [NotEmptyValidation(nameof(Symbol))]
        public virtual string Symbol { get; set; }

        [NotEmptyValidation(nameof(Field))]
        public virtual string Field { get; set; }

        public override string CacheKey => base.CacheKey + Symbol;
    }
}
