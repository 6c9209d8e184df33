using System;
using System.ComponentModel.DataAnnotations;

namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// FromDate is Required, but ToDate has no attribute, so it binds to DateTime.MinValue when
    /// omitted.
    /// </summary>
    public class DateRangeRequestModel
    {
        /// <summary>
        /// First date in a date range
        /// </summary>
        [Required]
        public virtual DateTime FromDate { get; set; }

        /// <summary>
        /// Last date in a date range
        /// </summary>
        public virtual DateTime ToDate { get; set; }
    }
}
