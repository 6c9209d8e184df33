/*
 * A dated rate value that also carries the source and target currency codes it applies to.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.Conversions
{
    public class CurrencyConversionConcreteRate
    {
        public string SourceCurrencyCode { get; set; }
        public string TargetCurrencyCode { get; set; }
        public decimal Value { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
