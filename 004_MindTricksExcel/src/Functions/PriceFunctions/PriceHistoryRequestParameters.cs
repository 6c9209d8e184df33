/*
 * Holds and validates the inputs of a price history request: symbols, date range, calculation
 * type, layout and conversion options. CacheKey decides which requests share a cached result.
 * SetRequestedFields picks the output columns and falls back to one of two default field lists
 * when none are given.
 */
using ExcelDna.Integration;
using System;
using static Mind.Tricks.Excel.CommonValues;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.DataStreaming;
using ApiGranularPrice = Mind.Tricks.Excel.Models.ViewModels.PriceViewModelBase;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    class PriceHistoryRequestParameters : RequestParameters
    {
        /// <summary>
        /// At least one symbol is required, and the symbols are joined with ";" inside CacheKey.
        /// </summary>
        [NotEmptyArrayValidation(nameof(Symbols))]
        public string[] Symbols { get; set; }

        public string PriceCalculationType { get; set; }

        [DateInRangeValidation(nameof(StartDate))]
        public DateTimeOffset StartDate { get; set; }

        /// <summary>
        /// EndDate is checked against the allowed range, and the second attribute compares it with
        /// StartDate.
        /// </summary>
        [DateInRangeValidation(nameof(EndDate)), DateGreaterThenOtherValidation(nameof(StartDate))]
        public DateTimeOffset EndDate { get; set; }

        [EnumValidation(typeof(FillSetting), CommonValues.Parameters.FillSettingName)]
        public FillSetting FillSetting { get; set; }

        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        [EnumValidation(typeof(Order), CommonValues.Parameters.AscendingDescendingName)]
        public Order Order { get; set; }

        
        /// <summary>
        /// TargetCurrency, TargetUnitOfMeasure and IncludePreliminary are all part of CacheKey, so
        /// changing any of them yields a separate result.
        /// </summary>
        public string TargetCurrency { get; set; }

        public string TargetUnitOfMeasure { get; set; }

        public bool IncludePreliminary { get; set; }


        /// <summary>
        /// Direction, Order and RequestedFields are not in the key, so requests that differ only in
        /// these share a cached result. Symbols and the parts are separated, so ["AB","C"] and
        /// ["A","BC"] give two keys.
        /// </summary>
        public override string CacheKey => string.Join("|", base.CacheKey, string.Join(";", Symbols), StartDate.Date, EndDate.Date, PriceCalculationType, FillSetting, TargetCurrency, TargetUnitOfMeasure, IncludePreliminary);


        /// <summary>
        /// Set only through SetRequestedFields, and it stays null until that method runs.
        /// </summary>
        public string[] RequestedFields { get; private set; }


        /// <summary>
        /// Twelve fields, used when the calculation type is the default one. The list is the same
        /// as DefaultResponseFieldsWithPeriod without Period.
        /// </summary>
        private static string[] DefaultResponseFields { get; } = new[]
        {
            nameof(ApiGranularPrice.Date),
            nameof(ApiGranularPrice.AssessmentDate),
            nameof(ApiGranularPrice.Low),
            nameof(ApiGranularPrice.Mid),
            nameof(ApiGranularPrice.High),
            nameof(ApiGranularPrice.Currency),
            nameof(ApiGranularPrice.UnitOfMeasure),
            nameof(ApiGranularPrice.Product),
            nameof(ApiGranularPrice.Location),
            nameof(ApiGranularPrice.Incoterm),
            nameof(ApiGranularPrice.Commodity),
            nameof(ApiGranularPrice.Description)
        };

        /// <summary>
        /// Thirteen fields, with Period placed after AssessmentDate. It is internal so other code
        /// in the assembly can reuse it.
        /// </summary>
        internal static string[] DefaultResponseFieldsWithPeriod { get; } = new[]
        {
            nameof(ApiGranularPrice.Date),
            nameof(ApiGranularPrice.AssessmentDate),
            nameof(ApiGranularPrice.Period),
            nameof(ApiGranularPrice.Low),
            nameof(ApiGranularPrice.Mid),
            nameof(ApiGranularPrice.High),
            nameof(ApiGranularPrice.Currency),
            nameof(ApiGranularPrice.UnitOfMeasure),
            nameof(ApiGranularPrice.Product),
            nameof(ApiGranularPrice.Location),
            nameof(ApiGranularPrice.Incoterm),
            nameof(ApiGranularPrice.Commodity),
            nameof(ApiGranularPrice.Description)
        };


        /// <summary>
        /// Fields supplied by the caller are kept as given, without checks or copying, and a null
        /// or empty array falls back to a default list. Example: null fields with a default
        /// calculation type give the twelve-field list, and any other type gives the thirteen-field
        /// one. The type is taken from the argument, not from the PriceCalculationType property.
        /// The default lists are shared static arrays, so RequestedFields must not be modified in
        /// place.
        /// </summary>
        public void SetRequestedFields(string[] fields, string priceCalculationType)
        {
            if (fields != null && fields.Length > 0)
            {
                RequestedFields = fields;
            }
            else
            {
                RequestedFields = Helpers.PriceCalculationTypeHelper.IsDefault(priceCalculationType) ? DefaultResponseFields : DefaultResponseFieldsWithPeriod;
            }
        }
    }
}
