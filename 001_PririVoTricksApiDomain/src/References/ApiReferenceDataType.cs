/*
 * Reference data kinds, with implicit values 0 to 8 in declaration order.
 */
namespace PririVo.Tricks.Api.Domain.References
{
    public enum ApiReferenceDataType
    {
        Currency,
        UnitOfMeasure,
        Location,
        Product,
        Source,
        Incoterm,
        Commodity,
        PriceCalculationType,
        CalendarType
    }
}
