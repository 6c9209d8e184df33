/*
 * Price view model built from a price and an instrument only, without the target currency or unit
 * of measure arguments.
 */
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    internal class LegacyPriceViewModel : PriceViewModelBase
    {
        public LegacyPriceViewModel(IApiPrice price, ApiInstrument instrument) : base(price, instrument)
        {
        }
    }
}
