/*
 * Shared constants: a model key for invalid values, the date-only JSON format used by
 * DateConverter, and two price rounding precisions.
 */
namespace PririVo.Tricks.Api.Domain
{
    public static class Constants
    {
        public const string ModelInvalidValuesKey = "InvalidValues";

        public const string DefaultDateFormat = "yyyy-MM-dd";

        public const int PricePrecision = 2;

        public const int PriceIncreasedPrecision = 10;
    }
}
