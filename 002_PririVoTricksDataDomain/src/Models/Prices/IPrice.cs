using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    /// <summary>
    /// Describes the content of some price instance
    /// </summary>
    public interface IPrice
    {
        /// <summary>
        /// Database identifier of price
        /// </summary>
        int PriceId { get; }

        /// <summary>
        /// Revision number
        /// </summary>
        int Revision { get; }

        /// <summary>
        /// Low price value
        /// </summary>
        decimal Low { get; }

        /// <summary>
        /// Mid price value
        /// </summary>
        decimal Mid { get; }

        /// <summary>
        /// High price value
        /// </summary>
        decimal High { get; }

        /// <summary>
        /// Assessment date of price
        /// </summary>
        DateTimeOffset? AssessmentDate { get; }

        /// <summary>
        /// Sign of preliminarity
        /// </summary>
        bool? PreliminaryPrice { get; }

        /// <summary>
        /// Link to pricing rationale
        /// </summary>
        string PricingRationale { get; }

        /// <summary>
        /// Link with trading log
        /// </summary>
        string TradeLog { get; }

        /// <summary>
        /// Contract month code of the price, also carried by each forward curve point.
        /// </summary>
        string ContractMonthCode { get; }

        /// <summary>
        /// Sign, that price is average
        /// </summary>
        bool? AverageToDate { get; }

        /// <summary>
        /// Publication date of price
        /// </summary>
        DateTimeOffset ReleaseAt { get; }

        /// <summary>
        /// Requested date
        /// </summary>
        DateTimeOffset RequestedDate { get; set; }

        /// <summary>
        /// Forward curves attached to this price
        /// </summary>
        IEnumerable<IForwardCurvePrice> ForwardCurves { get; }

        /// <summary>
        /// Comparison with the price a year earlier.
        /// </summary>
        IChangeYearAgo ChangeYearAgo { get; }
    }
}
