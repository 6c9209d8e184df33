/*
 * Calendar of dates of a given ApiCalendarType. Each date is written as yyyy-MM-dd through
 * DateConverter, and the list is marked for serialization even when it is empty.
 */
using System;
using System.Collections.Generic;
using PririVo.Tricks.Api.Domain.Converters;
using PririVo.Tricks.Api.Domain.References.ReferenceDataTypes;
using Fusion.Newtonsoft.Json.Attributes;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Prices
{
    public class RolloverCalendar
    {
        public ApiCalendarType Type { get; set; }

        [SerializeEmptyArray]
        [JsonProperty(ItemConverterType = typeof(DateConverter))]
        public IEnumerable<DateTime> Dates { get; set; }
    }
}
