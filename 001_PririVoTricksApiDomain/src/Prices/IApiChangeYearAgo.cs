/*
 * Low, mid and high figures, together with the assessment date they belong to, for a comparison
 * with a year earlier.
 */
using System;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public interface IApiChangeYearAgo
    {
        decimal Low { get; set; }

        decimal Mid { get; set; }

        decimal High { get; set; }

        DateTimeOffset AssessmentDate { get; set; }
    }
}
