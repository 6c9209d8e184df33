/*
 * Forecast price view model that passes everything to PriceViewModel; the second constructor takes
 * only a date and hands it to the base.
 */
using System;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    internal class ForecastPriceViewModel : PriceViewModel
    {
        public ForecastPriceViewModel(IApiForecastPrice price, ApiInstrument instrument, string targetCurrency, string targetUnitOfMeasure) : base(price, instrument, targetCurrency, targetUnitOfMeasure)
        {
        }

        public ForecastPriceViewModel(DateTimeOffset date) : base(date)
        {
        }
    }
}
