/*
 * Lists reference data kinds; members number 0 to 7 in declaration order.
 */
namespace PririVo.Tricks.Data.Domain.Models.References
{
    public enum ReferenceDataType
    {
        Currency,
        UnitOfMeasure,
        Location,
        Product,
        Source,
        Incoterm,
        Commodity,
        PriceCalculationType
    }
}
