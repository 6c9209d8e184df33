/*
 * Base for instrument models, holding the Symbol shared by every subclass.
 */
namespace PririVo.Tricks.Api.Domain.Instruments
{
    public abstract class ApiInstrumentBase
    {
        public string Symbol { get; set; }
    }
}
