/*
 * Instrument view model that keeps the base class's Currency and UnitOfMeasure values rather than
 * the id fields.
 */
using PririVo.Tricks.Api.Domain.Instruments;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    internal class LegacyInstrumentViewModel : InstrumentViewModelBase
    {
        public LegacyInstrumentViewModel(ApiInstrument instrument) : base(instrument)
        { }
    }
}
