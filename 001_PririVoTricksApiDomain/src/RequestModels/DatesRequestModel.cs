using System;

namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// No attribute marks Dates as required, so it may bind to null or an empty array.
    /// </summary>
    public class DatesRequestModel
    {
        /// <summary>
        /// The start of each week for which past prices are requested
        /// </summary>
        public virtual DateTime[] Dates { get; set; }
    }
}
