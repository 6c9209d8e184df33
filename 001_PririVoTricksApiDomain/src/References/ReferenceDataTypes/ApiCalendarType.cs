/*
 * Calendar kinds with explicit values 1 and 2. No member is 0, so an unset ApiCalendarType, such
 * as a default RolloverCalendar.Type, names neither of them. The Description texts state which
 * dates each kind yields.
 */
using System.ComponentModel;

namespace PririVo.Tricks.Api.Domain.References.ReferenceDataTypes
{
    public enum ApiCalendarType
    {
        [Description("The Calendar object will only contain dates where a price assessment has occurred between the specified dates for the specified instrument(s).")]
        AssessmentDays = 1,
        [Description("The Calendar object will contain all weekday dates that fall between the requested dates. Earliest date returned would be the first weekday after either FromDate or the first AssessmentDate, whichever comes later.")]
        Weekdays = 2
    }
}
