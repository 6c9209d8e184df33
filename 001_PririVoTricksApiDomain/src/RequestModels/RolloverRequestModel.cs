using PririVo.Tricks.Api.Domain.References.ReferenceDataTypes;

namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// Options for exchange contract rollovers
    /// </summary>
    public class RolloverRequestModel
    {
        /// <summary>
        /// Whether to carry (or roll) the forward curve forward using exchange contracts
        /// </summary>
        public virtual bool CarryForward { get; set; }

        /// <summary>
        /// The rollover calendar type to use
        /// </summary>
        public virtual ApiCalendarType CalendarType { get; set; }
    }
}
