/*
 * Base read-only instrument metadata, holding just the Symbol.
 */
namespace PririVo.Tricks.Data.Domain.Models.Instruments
{
    public interface IInstrumentCommonMetadata
    {
        string Symbol { get; }
    }
}
