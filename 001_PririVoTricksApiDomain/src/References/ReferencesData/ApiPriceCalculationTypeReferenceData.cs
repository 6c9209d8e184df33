/*
 * Overrides Uri only to mark it OptionalField; everything else comes from
 * PriceCalculationTypeReferenceData.
 */
using PririVo.Tricks.Data.Domain.Models.References;
using Fusion.Newtonsoft.Json.OptionalFields;
using System;

namespace PririVo.Tricks.Api.Domain.References.ReferencesData
{
    public class ApiPriceCalculationTypeReferenceData : PriceCalculationTypeReferenceData
    {
        [OptionalField]
        public override Uri Uri { get; set; }
    }
}
