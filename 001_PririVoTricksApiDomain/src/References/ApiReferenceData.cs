/*
 * Groups the reference data items of one ApiReferenceDataType into a single response entry.
 */
using PririVo.Tricks.Data.Domain.Models.References;
using Fusion.Newtonsoft.Json.Attributes;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.References
{
    public sealed class ApiReferenceData
    {
        public ApiReferenceDataType Type { get; set; }

        /// <summary>
        /// Items is typed as the base ReferenceData, so it can hold subclasses such as
        /// ApiCalendarTypeReferenceData.
        /// </summary>
        [SerializeEmptyArray]
        public IEnumerable<ReferenceData> Items { get; set; }
    }
}
