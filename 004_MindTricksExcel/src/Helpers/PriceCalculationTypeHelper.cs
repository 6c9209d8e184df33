/*
 * Treats null, empty or whitespace-only input, and any entry of the configured default values, as
 * the default price calculation type.
 */
using System;
using System.Linq;

namespace Mind.Tricks.Excel.Helpers
{
    static class PriceCalculationTypeHelper
    {
        internal static bool IsDefault(string priceCalculationType) => string.IsNullOrWhiteSpace(priceCalculationType) ||
                CommonValues.ParameterValues.Defaults.PriceCalculationTypeDefaultValues.Contains(priceCalculationType);
    }
}
