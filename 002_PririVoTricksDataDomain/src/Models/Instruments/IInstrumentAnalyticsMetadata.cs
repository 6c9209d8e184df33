/*
 * Common instrument metadata plus a collection of forecast type ids.
 */
using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.Instruments
{
    public interface IInstrumentAnalyticsMetadata : IInstrumentCommonMetadata
    {
        ICollection<string> ForecastTypeIds { get; }
    }
}
