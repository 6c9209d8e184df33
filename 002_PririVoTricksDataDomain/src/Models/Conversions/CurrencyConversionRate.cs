/*
 * A bare rate value and its date, with no currency codes attached.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.Conversions
{
    public class CurrencyConversionRate
    {
        public decimal Value { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
