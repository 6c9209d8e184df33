/*
 * Price row view model whose base takes the price and instrument; the constructors then set
 * Currency and UnitOfMeasure, with non-blank target values taking precedence, while the date-only
 * constructor leaves everything to the base.
 */
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using System;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    class PriceViewModel : PriceViewModelBase
    {
        public PriceViewModel(IApiPrice price, ApiInstrument instrument)
            : base(price, instrument)
        {
            Currency = instrument.CurrencyId;
            UnitOfMeasure = instrument.UnitOfMeasureId;
        }

        /// <summary>
        /// Unlike the IApiPrice overloads, this one copies no instrument currency or unit, so blank
        /// targets leave whatever the base set.
        /// </summary>
        public PriceViewModel(IApiForecastPrice price, ApiInstrument instrument, string targetCurrency, string targetUnitOfMeasure)
            : base(price, instrument)
        {
            if (!string.IsNullOrWhiteSpace(targetCurrency))
                this.Currency = targetCurrency;
            if (!string.IsNullOrWhiteSpace(targetUnitOfMeasure))
                this.UnitOfMeasure = targetUnitOfMeasure;
        }

        public PriceViewModel(IApiPrice price, ApiInstrument instrument, string targetCurrency, string targetUnitOfMeasure)
            : this(price, instrument)
        {
            if (!string.IsNullOrWhiteSpace(targetCurrency))
                this.Currency = targetCurrency;
            if (!string.IsNullOrWhiteSpace(targetUnitOfMeasure))
                this.UnitOfMeasure = targetUnitOfMeasure;
        }

        public PriceViewModel(DateTimeOffset date) : base(date) { }
    }
}
