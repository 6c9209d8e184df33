/*
 * ISO date converter fixed to the yyyy-MM-dd format, so time and offset are not written.
 */
using Newtonsoft.Json.Converters;

namespace PririVo.Tricks.Api.Domain.Converters
{
    public class DateConverter : IsoDateTimeConverter
    {
        public DateConverter()
        {
            DateTimeFormat = Constants.DefaultDateFormat;
        }
    }
}
