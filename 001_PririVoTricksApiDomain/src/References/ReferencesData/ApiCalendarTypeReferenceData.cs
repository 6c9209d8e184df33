/*
 * Adds no members and exposes ReferenceData under its own type name.
 */
using PririVo.Tricks.Data.Domain.Models.References;

namespace PririVo.Tricks.Api.Domain.References.ReferencesData
{
    public class ApiCalendarTypeReferenceData : ReferenceData
    {
    }
}
