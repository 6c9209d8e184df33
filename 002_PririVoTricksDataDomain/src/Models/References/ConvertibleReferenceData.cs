using System.Collections.Generic;

namespace PririVo.Tricks.Data.Domain.Models.References
{
    /// <summary>
    /// Describes data which can be converted from one representation into another
    /// E.g. currency rate from USD to RUB, or UOM rate from KG to TON
    /// </summary>
    public abstract class ConvertibleReferenceData : ReferenceData
    {
        /// <summary>
        /// Ids of the conversions available from this item, such as target currency or unit ids.
        /// </summary>
        public virtual IEnumerable<string> AvailableConversionIds { get; set; }
    }
}
