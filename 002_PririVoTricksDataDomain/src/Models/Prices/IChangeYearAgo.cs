/*
 * Low and high price values tied to an assessment date.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    public interface IChangeYearAgo
    {
        decimal Low { get; }
        decimal High { get; }
        DateTimeOffset AssessmentDate { get; }
    }
}
