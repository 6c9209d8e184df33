/*
 * Copies instrument fields into read-only display properties. The base reads every field,
 * including the Currency and UnitOfMeasure values, from the instrument; it dereferences the
 * instrument, so null throws. Currency and UnitOfMeasure have protected setters so subclasses can
 * replace them.
 */
using System;
using PririVo.Tricks.Api.Domain.Instruments;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    internal class InstrumentViewModelBase
    {
        public InstrumentViewModelBase(ApiInstrument instrument)
        {
            Symbol = instrument.Symbol;
            Product = instrument.Product;
            LegacyCode = instrument.LegacyCode;
            Description = instrument.Description;
            Location = instrument.Location;

            Currency = instrument.Currency;
            UnitOfMeasure = instrument.UnitOfMeasure;

            Incoterm = instrument.Incoterm;
            Commodity = instrument.Commodity;
            PriceType = instrument.PriceType;
            Frequency = instrument.Frequency;
            Source = instrument.Source;
            Status = instrument.Status;
            LaunchDate = instrument.LaunchDate;
            ShortDescription = instrument.DescriptionShort;
        }

        public string Symbol { get; }

        public string Currency { get; protected set; }

        public string UnitOfMeasure { get; protected set; }

        public string Product { get; }
        
        public string Location { get; }

        public string Incoterm { get; }

        public string Commodity { get; }

        public string PriceType { get; }

        public string Frequency { get; }

        public string Source { get; }

        public string Status { get; }

        public string Description { get; }

        /// <summary>
        /// Unlike the other properties, it can be set from outside after construction.
        /// </summary>
        public DateTimeOffset? LaunchDate { get; set; }
        
        public string ShortDescription { get; }

        public string LegacyCode { get; }
    }

    internal class InstrumentViewModel : InstrumentViewModelBase
    {
        public InstrumentViewModel(ApiInstrument instrument) : base(instrument)
        {
            // Runs after the base constructor, replacing Currency and UnitOfMeasure with the
            // instrument's id fields; LegacyInstrumentViewModel keeps the base values.
            Currency = instrument.CurrencyId;
            UnitOfMeasure = instrument.UnitOfMeasureId;
        }
    }
}
