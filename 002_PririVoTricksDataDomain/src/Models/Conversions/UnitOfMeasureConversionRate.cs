/*
 * Holds a conversion rate between a source and a target unit-of-measure id.
 */
namespace PririVo.Tricks.Data.Domain.Models.Conversions
{
    public class UnitOfMeasureConversionRate
    {
        public string TargetId { get; set; }
        public string SourceId { get; set; }
        public decimal Value { get; set; }
    }
}
