/*
 * Replaces a UriBuilder's whole query with the given parts joined by "&", e.g. "a=1","b=2" gives
 * "a=1&b=2".
 */
using System;
using System.Linq;

namespace Mind.Tricks.Excel.Extensions
{
    public static class UriBuilderExtensions
    {
        public static UriBuilder AddQueryParameters(this UriBuilder uriBuilder, params string[] queryParams)
        {
            uriBuilder.Query = string.Join("&", queryParams);
            return uriBuilder;
        }
    }
}
