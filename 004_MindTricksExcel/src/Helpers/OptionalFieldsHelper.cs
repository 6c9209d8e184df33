/*
 * Supplies optional field names: a fixed list for instruments, and for prices the names of
 * ApiPrice's public properties carrying OptionalFieldAttribute, inherited attributes included.
 */
using PririVo.Tricks.Api.Domain.Prices;
using Fusion.Newtonsoft.Json.OptionalFields;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Mind.Tricks.Excel.Helpers
{
    static class OptionalFieldsHelper
    {
        private static readonly Lazy<IEnumerable<string>> _optionalPriceFieldsLazy = new Lazy<IEnumerable<string>>(GetOptionalFields<ApiPrice>);

        internal static readonly string[] InstrumentOptionalFields = new[]
        {
            "Commodity", "Currency", "Incoterm", "Location", "Product", "Source", "UnitOfMeasure", "DescriptionShort", "LaunchDate", "LegacyCode"
        };

        internal static IEnumerable<string> PriceOptionalFields => _optionalPriceFieldsLazy.Value;

        /// <summary>
        /// Reflection runs once, on first use of PriceOptionalFields; ToList materializes the names
        /// so enumerating the cached value does not rerun the query.
        /// </summary>
        private static IEnumerable<string> GetOptionalFields<TApiModel>() => typeof(TApiModel)
                        .GetProperties()
                        .Where(info => info.GetCustomAttributes(typeof(OptionalFieldAttribute), true).Length > 0)
                        .Select(info => info.Name).ToList();
    }
}
