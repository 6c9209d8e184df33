/*
 * Builds one flat, mostly read-only record of a price, taken from an API price or forecast price
 * together with the instrument it belongs to. The IApiPrice constructor fills the most properties:
 * instrument descriptors, the assessed low/mid/high, change figures, exchange contract details,
 * and ten values for each forward tenor M1 to M9, each found by looking up its forward code in the
 * price's curves. The IApiForecastPrice constructor copies only the instrument descriptors, the
 * low/mid/high and the date. The date-only constructor sets nothing but Date. Whatever a
 * constructor does not assign stays at its default: null, or false for Correction.
 */
using System;
using System.Linq;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;

namespace Mind.Tricks.Excel.Models.ViewModels
{
    /// <summary>
    /// Each instance is one price joined with its instrument. The IApiPrice constructor reads every
    /// value from its two arguments once, so later changes to those objects do not show here. Most
    /// properties have no setter; a few have public or protected setters so they can be changed
    /// after construction.
    /// </summary>
    internal class PriceViewModelBase
    {
        /// <summary>
        /// Copies instrument metadata and the price's own values, then fills nine forward-tenor
        /// regions from price.ForwardCurves. Both arguments are dereferenced straight away, so a
        /// null price or instrument throws NullReferenceException before any property is set. A
        /// null ForwardCurves is allowed and leaves every M1 to M9 property null.
        /// </summary>
        public PriceViewModelBase(IApiPrice price, ApiInstrument instrument)
        {
            Symbol = instrument.Symbol;
            Product = instrument.Product;
            LegacyCode = instrument.LegacyCode;
            Description = instrument.Description;
            // Date takes the date that was requested, not the assessment date; both are kept so
            // they can differ. For example, a request for a day with no assessment can still hold
            // an earlier AssessmentDate.
            Date = price.RequestedDate;
            AssessmentDate = price.AssessmentDate;
            Low = price.Low;
            Mid = price.Mid;
            High = price.High;
            Location = instrument.Location;
            Currency = instrument.Currency;
            UnitOfMeasure = instrument.UnitOfMeasure;
            Incoterm = instrument.Incoterm;
            Commodity = instrument.Commodity;
            PriceType = instrument.PriceType;
            Frequency = instrument.Frequency;
            Source = instrument.Source;
            Status = instrument.Status;
            // Revision goes through Convert.ToBoolean, so a numeric value gives true for any
            // non-zero number (0 gives false, 2 gives true). Correction is therefore a plain bool
            // with no null state.
            Correction = Convert.ToBoolean(price.Revision);
            PreliminaryPrice = price.PreliminaryPrice;
            PricingRationale = price.PricingRationale;
            LowChange = price.LowChangeSincePrevious;
            LowChangeProportion = price.LowChangeSincePreviousProportion;
            MidChange = price.MidChangeSincePrevious;
            MidChangeProportion = price.MidChangeSincePreviousProportion;
            // This proportion comes from a separate field of the price,
            // MidChangeSincePreviousNonPreliminaryProportion. It is not worked out here from
            // MidChange or MidChangeProportion.
            MidChangeNonPreliminaryProportion = price.MidChangeSincePreviousNonPreliminaryProportion;
            HighChange = price.HighChangeSincePrevious;
            HighChangeProportion = price.HighChangeSincePreviousProportion;
            // Period is copied from the price's AssessmentPeriod and is left null by the other two
            // constructors.
            Period = price.AssessmentPeriod;

            ShortDescription = instrument.DescriptionShort;
            LaunchDate = instrument.LaunchDate;

            // The contract code, month and year come from the price, but ExchangeContract comes
            // from the instrument. Changing where one of them is sourced does not change the other
            // three.
            ExchangeContractCode = price.ExchangeContractCode;
            ExchangeContract = instrument.ExchangeContract;
            ExchangeContractMonth = price.ExchangeContractMonth;
            ExchangeContractYear = price.ExchangeContractYear;


            #region M1

            // FirstOrDefault returns the first curve whose ForwardCode equals the M1 constant.
            // When ForwardCurves is null or has no match, the ?. chain gives null. When two curves
            // share the code, only the earlier one is read. Each of the ten M1 assignments repeats
            // this search on its own, so a change to the match rule has to be made in every line
            // of the region.
            M1Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.Low;
            M1LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.LowChangeSincePrevious;
            M1Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.Mid;
            M1MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.MidChangeSincePrevious;
            M1High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.High;
            M1HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.HighChangeSincePrevious;
            M1ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.ExchangeContractCode;
            // ForwardMonth is read from the curve itself; it is not derived from the tenor's
            // position M1 to M9.
            M1ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.ForwardMonth;
            M1ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.ExchangeContractMonth;
            M1ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M1)?.ExchangeContractYear;

            #endregion

            #region M2

            // This block uses the same lookup as M1, keyed on the M2 code. Each tenor is resolved
            // on its own, so a price with an M1 curve but no M2 curve has M1 values and null M2
            // values.
            M2Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.Low;
            M2LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.LowChangeSincePrevious;
            M2Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.Mid;
            M2MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.MidChangeSincePrevious;
            M2High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.High;
            M2HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.HighChangeSincePrevious;
            M2ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.ExchangeContractCode;
            M2ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.ForwardMonth;
            M2ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.ExchangeContractMonth;
            M2ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M2)?.ExchangeContractYear;

            #endregion

            #region M3

            // M3 follows the same pattern. A missing M3 entry nulls only these ten properties, not
            // the tenors after it.
            M3Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.Low;
            M3LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.LowChangeSincePrevious;
            M3Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.Mid;
            M3MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.MidChangeSincePrevious;
            M3High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.High;
            M3HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.HighChangeSincePrevious;
            M3ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.ExchangeContractCode;
            M3ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.ForwardMonth;
            M3ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.ExchangeContractMonth;
            M3ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M3)?.ExchangeContractYear;

            #endregion

            #region M4

            // M4 works the same way. The order of curves in ForwardCurves does not matter, because
            // matching is by ForwardCode and not by index.
            M4Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.Low;
            M4LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.LowChangeSincePrevious;
            M4Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.Mid;
            M4MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.MidChangeSincePrevious;
            M4High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.High;
            M4HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.HighChangeSincePrevious;
            M4ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.ExchangeContractCode;
            M4ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.ForwardMonth;
            M4ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.ExchangeContractMonth;
            M4ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M4)?.ExchangeContractYear;

            #endregion

            #region M5

            // M5 uses the same FirstOrDefault lookup, repeated once for each property.
            M5Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.Low;
            M5LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.LowChangeSincePrevious;
            M5Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.Mid;
            M5MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.MidChangeSincePrevious;
            M5High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.High;
            M5HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.HighChangeSincePrevious;
            M5ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.ExchangeContractCode;
            M5ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.ForwardMonth;
            M5ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.ExchangeContractMonth;
            M5ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M5)?.ExchangeContractYear;

            #endregion

            #region M6

            // M6 uses the same per-property lookup keyed on the M6 forward code.
            M6Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.Low;
            M6LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.LowChangeSincePrevious;
            M6Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.Mid;
            M6MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.MidChangeSincePrevious;
            M6High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.High;
            M6HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.HighChangeSincePrevious;
            M6ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.ExchangeContractCode;
            M6ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.ForwardMonth;
            M6ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.ExchangeContractMonth;
            M6ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M6)?.ExchangeContractYear;

            #endregion

            #region M7

            // M7 follows the same pattern. If the curve is found but one of its values is null,
            // only that property is null here.
            M7Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.Low;
            M7LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.LowChangeSincePrevious;
            M7Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.Mid;
            M7MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.MidChangeSincePrevious;
            M7High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.High;
            M7HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.HighChangeSincePrevious;
            M7ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.ExchangeContractCode;
            M7ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.ForwardMonth;
            M7ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.ExchangeContractMonth;
            M7ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M7)?.ExchangeContractYear;

            #endregion

            #region M8

            // M8 uses the same lookup. Its exchange contract fields are copied from the matching
            // curve, separately from the price-level exchange fields.
            M8Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.Low;
            M8LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.LowChangeSincePrevious;
            M8Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.Mid;
            M8MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.MidChangeSincePrevious;
            M8High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.High;
            M8HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.HighChangeSincePrevious;
            M8ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.ExchangeContractCode;
            M8ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.ForwardMonth;
            M8ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.ExchangeContractMonth;
            M8ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M8)?.ExchangeContractYear;

            #endregion

            #region M9

            // M9 is the last tenor read. Curves with any other ForwardCode in ForwardCurves are
            // ignored by this constructor.
            M9Low = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.Low;
            M9LowChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.LowChangeSincePrevious;
            M9Mid = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.Mid;
            M9MidChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.MidChangeSincePrevious;
            M9High = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.High;
            M9HighChange = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.HighChangeSincePrevious;
            M9ExchangeContractCode =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.ExchangeContractCode;
            M9ForwardMonth = price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.ForwardMonth;
            M9ExchangeContractMonth =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.ExchangeContractMonth;
            M9ExchangeContractYear =
                price.ForwardCurves?.FirstOrDefault(x => x.ForwardCode == CommonValues.ForwardCodes.M9)?.ExchangeContractYear;

            #endregion
        }

        /// <summary>
        /// Builds a row from a forecast price. Only the instrument descriptors, Low/Mid/High and
        /// Date are filled. AssessmentDate, Period, PreliminaryPrice, PricingRationale, every
        /// change figure, the exchange contract fields and all M1 to M9 properties stay null, and
        /// Correction stays false. As in the other instance constructor, a null argument throws
        /// when it is first dereferenced.
        /// </summary>
        public PriceViewModelBase(IApiForecastPrice price, ApiInstrument instrument)
        {
            Symbol = instrument.Symbol;
            Product = instrument.Product;
            LegacyCode = instrument.LegacyCode;
            Description = instrument.Description;
            Low = price.Low;
            Mid = price.Mid;
            High = price.High;
            Location = instrument.Location;
            Currency = instrument.Currency;
            UnitOfMeasure = instrument.UnitOfMeasure;
            Incoterm = instrument.Incoterm;
            Commodity = instrument.Commodity;
            PriceType = instrument.PriceType;
            Frequency = instrument.Frequency;
            Source = instrument.Source;
            Status = instrument.Status;

            ShortDescription = instrument.DescriptionShort;
            LaunchDate = instrument.LaunchDate;
            // Date comes from the forecast's own Date, whereas the IApiPrice constructor uses
            // RequestedDate.
            Date = price.Date;
        }

        /// <summary>
        /// Produces an object whose only value is the given date. Every string and nullable number
        /// is null and Correction is false, so callers that read these properties have to allow for
        /// nulls.
        /// </summary>
        public PriceViewModelBase(DateTimeOffset date)
        {
            Date = date;
        }
        /// <summary>
        /// Date has no setter, so it is fixed by whichever constructor ran.
        /// </summary>
        public DateTimeOffset Date { get; }

        public string Symbol { get; }

        public string Product { get; }

        /// <summary>
        /// LegacyCode has a public setter, unlike Symbol or Product, so code holding the object can
        /// replace the value copied from the instrument.
        /// </summary>
        public string LegacyCode { get; set; }

        public string Description { get; }

        /// <summary>
        /// AssessmentDate is nullable and is set only by the IApiPrice constructor; in the other
        /// two constructors it stays null.
        /// </summary>
        public DateTimeOffset? AssessmentDate { get; }

        public decimal? Low { get; }

        public decimal? Mid { get; }

        public decimal? High { get; }

        public string Location { get; }

        /// <summary>
        /// The protected setter lets derived classes replace the currency copied from the
        /// instrument; code outside the class hierarchy can only read it.
        /// </summary>
        public string Currency { get; protected set; }

        /// <summary>
        /// UnitOfMeasure is protected-settable in the same way as Currency, so a derived class can
        /// change it after the base constructor has run.
        /// </summary>
        public string UnitOfMeasure { get; protected set; }

        public string Incoterm { get; }

        public string Commodity { get; }

        public string PriceType { get; }

        public string Frequency { get; }

        public string Source { get; }

        public string Status { get; }

        /// <summary>
        /// Period is publicly settable, and it is null unless the IApiPrice constructor or a caller
        /// assigns it.
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// Correction is non-nullable, so "no revision information" and "not a correction" both
        /// read as false.
        /// </summary>
        public bool Correction { get; }

        /// <summary>
        /// PreliminaryPrice keeps the price's three-state value, so null here means the price gave
        /// no value; it does not mean false.
        /// </summary>
        public bool? PreliminaryPrice { get; }

        public string PricingRationale { get; }

        /// <summary>
        /// The change and proportion figures are publicly settable and are copied straight from the
        /// price without any arithmetic, so a value written here is not checked against Low.
        /// </summary>
        public decimal? LowChange { get; set; }

        public decimal? LowChangeProportion { get; set; }

        public decimal? MidChange { get; set; }

        public decimal? MidChangeProportion { get; set; }

        /// <summary>
        /// This proportion is filled only by the IApiPrice constructor; its source field is named
        /// above in the constructor.
        /// </summary>
        public decimal? MidChangeNonPreliminaryProportion { get; set; }

        public decimal? HighChange { get; set; }

        public decimal? HighChangeProportion { get; set; }

        /// <summary>
        /// ShortDescription is copied from the instrument's DescriptionShort by both the price and
        /// forecast constructors, and it is publicly settable afterwards.
        /// </summary>
        public string ShortDescription { get; set; }

        /// <summary>
        /// LaunchDate is nullable and comes from the instrument in both instance constructors; it
        /// is null after the date-only constructor.
        /// </summary>
        public DateTimeOffset? LaunchDate { get; set; }

        /// <summary>
        /// These four exchange fields are settable. They are assigned only by the IApiPrice
        /// constructor, so forecast and date-only objects leave them null unless a caller sets
        /// them.
        /// </summary>
        public string ExchangeContract { get; set; }

        public string ExchangeContractMonth { get; set; }

        public string ExchangeContractYear { get; set; }

        public string ExchangeContractCode { get; set; }
        #region M1

        /// <summary>
        /// The M1 properties have no setter and are assigned only in the IApiPrice constructor. For
        /// forecast and date-only objects they are always null.
        /// </summary>
        public decimal? M1Low { get; }

        public decimal? M1LowChange { get; }

        public decimal? M1Mid { get; }

        public decimal? M1MidChange { get;  }

        public decimal? M1High { get; }

        public decimal? M1HighChange { get; }

        /// <summary>
        /// The exchange contract code, month and year here belong to the M1 curve and can differ
        /// from the price-level ExchangeContractCode.
        /// </summary>
        public string M1ExchangeContractCode { get; }

        public string M1ForwardMonth { get; }

        public string M1ExchangeContractMonth { get; }

        public string M1ExchangeContractYear { get;  }

        #endregion

        #region M2

        /// <summary>
        /// The M2 properties are read-only values taken from the curve with the M2 forward code,
        /// and they are null when that curve is absent.
        /// </summary>
        public decimal? M2Low { get;  }

        public decimal? M2LowChange { get;  }

        public decimal? M2Mid { get;  }

        public decimal? M2MidChange { get; }

        public decimal? M2High { get;  }

        public decimal? M2HighChange { get; }

        public string M2ExchangeContractCode { get; }

        public string M2ForwardMonth { get;  }

        public string M2ExchangeContractMonth { get; }

        public string M2ExchangeContractYear { get; }

        #endregion

        #region M3

        /// <summary>
        /// The M3 properties are filled the same way as M2, with no fallback to a neighbouring
        /// tenor when M3 is missing.
        /// </summary>
        public decimal? M3Low { get; }

        public decimal? M3LowChange { get; }

        public decimal? M3Mid { get; }

        public decimal? M3MidChange { get; }

        public decimal? M3High { get; }

        public decimal? M3HighChange { get; }

        public string M3ExchangeContractCode { get; }

        public string M3ForwardMonth { get; }

        public string M3ExchangeContractMonth { get; }

        public string M3ExchangeContractYear { get; }

        #endregion

        #region M4

        /// <summary>
        /// The M4 properties are read-only and are null whenever no curve carries the M4 code.
        /// </summary>
        public decimal? M4Low { get; }

        public decimal? M4LowChange { get;  }

        public decimal? M4Mid { get;  }

        public decimal? M4MidChange { get; }

        public decimal? M4High { get;  }

        public decimal? M4HighChange { get; }

        public string M4ExchangeContractCode { get; }

        public string M4ForwardMonth { get; }

        public string M4ExchangeContractMonth { get;  }

        public string M4ExchangeContractYear { get; }

        #endregion

        #region M5

        /// <summary>
        /// The M5 properties hold the values of the first curve coded M5, or null.
        /// </summary>
        public decimal? M5Low { get; }

        public decimal? M5LowChange { get;  }

        public decimal? M5Mid { get;  }

        public decimal? M5MidChange { get;  }

        public decimal? M5High { get;  }

        public decimal? M5HighChange { get;  }

        public string M5ExchangeContractCode { get;  }

        public string M5ForwardMonth { get; }

        public string M5ExchangeContractMonth { get; }

        public string M5ExchangeContractYear { get; }

        #endregion

        #region M6

        /// <summary>
        /// The M6 properties are read-only and are filled only from an IApiPrice.
        /// </summary>
        public decimal? M6Low { get;  }

        public decimal? M6LowChange { get; }

        public decimal? M6Mid { get; }

        public decimal? M6MidChange { get;}

        public decimal? M6High { get;}

        public decimal? M6HighChange { get; }

        public string M6ExchangeContractCode { get; }

        public string M6ForwardMonth { get; }

        public string M6ExchangeContractMonth { get; }

        public string M6ExchangeContractYear { get;  }

        #endregion

        #region M7

        /// <summary>
        /// The M7 properties each have their own null state, taken from the matching curve's
        /// fields.
        /// </summary>
        public decimal? M7Low { get; }

        public decimal? M7LowChange { get;  }

        public decimal? M7Mid { get; }

        public decimal? M7MidChange { get;  }

        public decimal? M7High { get; }

        public decimal? M7HighChange { get;  }

        public string M7ExchangeContractCode { get;  }

        public string M7ForwardMonth { get; }

        public string M7ExchangeContractMonth { get; }

        public string M7ExchangeContractYear { get;  }

        #endregion

        #region M8

        /// <summary>
        /// The M8 properties are read-only values from the M8 curve, with null meaning no matching
        /// curve or no value on it.
        /// </summary>
        public decimal? M8Low { get; }

        public decimal? M8LowChange { get; }

        public decimal? M8Mid { get; }

        public decimal? M8MidChange { get; }

        public decimal? M8High { get; }

        public decimal? M8HighChange { get; }

        public string M8ExchangeContractCode { get; }

        public string M8ForwardMonth { get; }

        public string M8ExchangeContractMonth { get; }

        public string M8ExchangeContractYear { get; }

        #endregion

        #region M9

        /// <summary>
        /// M9 is the last tenor this class holds, so values for any further forward codes are not
        /// kept.
        /// </summary>
        public decimal? M9Low { get; }

        public decimal? M9LowChange { get; }

        public decimal? M9Mid { get; }

        public decimal? M9MidChange { get; }

        public decimal? M9High { get;  }
        
        public decimal? M9HighChange { get; }

        public string M9ExchangeContractCode { get; }

        public string M9ForwardMonth { get; }

        public string M9ExchangeContractMonth { get; }

        /// <summary>
        /// M9ExchangeContractYear is a string, like the other contract year properties, and is
        /// copied from the curve without parsing.
        /// </summary>
        public string M9ExchangeContractYear { get; }

        #endregion
    }
}
