/*
 * Overrides two inherited members only to attach serialization attributes: Uri is marked
 * OptionalField and AvailableConversionIds is marked SerializeEmptyArray. All other members come
 * from CurrencyReferenceData.
 */
using PririVo.Tricks.Data.Domain.Models.References;
using Fusion.Newtonsoft.Json.Attributes;
using Fusion.Newtonsoft.Json.OptionalFields;
using System;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.References.ReferencesData
{
    public class ApiCurrencyReferenceData : CurrencyReferenceData
    {
        [OptionalField]
        public override Uri Uri { get; set; }

        [SerializeEmptyArray]
        public override IEnumerable<string> AvailableConversionIds { get; set; }
    }
}
