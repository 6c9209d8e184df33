/*
 * ISO converter for UTC timestamps: parsing treats text with no zone as universal, and writing
 * uses milliseconds with a trailing Z.
 */
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace PririVo.Tricks.Api.Domain.Converters
{
    public class UtcDateTimeConverter : IsoDateTimeConverter
    {
        public UtcDateTimeConverter()
        {
            DateTimeStyles = DateTimeStyles.AssumeUniversal;
            DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        }
    }
}
