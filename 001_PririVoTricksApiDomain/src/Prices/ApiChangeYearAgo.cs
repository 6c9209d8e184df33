using System;

namespace PririVo.Tricks.Api.Domain.Prices
{
    /// <summary>
    /// Year-ago change values; unlike the other price types here, no rounding converter is applied,
    /// so values are written at full decimal precision.
    /// </summary>
    public class ApiChangeYearAgo : IApiChangeYearAgo
    {
        /// <summary>
        /// Low Price
        /// </summary>
        public decimal Low { get; set; }

        /// <summary>
        /// Mid Price
        /// </summary>
        public decimal Mid { get; set; }

        /// <summary>
        /// High Price
        /// </summary>
        public decimal High { get; set; }

        /// <summary>Date that is relevant to the price.</summary>
        /// <remarks>
        /// The property can be used in different contexts. You will find some examples below:
        ///
        /// - For MET prices it is the LME closing date that the price was
        /// assessed against.
        /// - For FO prices it is the date the price was assessed on.
        /// - For forward curve prices it is the value month, meaning the first
        /// day of the month.
        /// - For forecast prices it is the first day of the forward period.
        /// </remarks>
        public DateTimeOffset AssessmentDate { get; set; }
    }
}
