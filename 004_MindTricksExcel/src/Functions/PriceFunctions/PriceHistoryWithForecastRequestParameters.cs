/*
 * Holds the inputs of the price-history-with-forecast function: the symbols, the date range, the
 * fill, direction and order choices, the conversion targets and the preliminary flags. Attributes
 * check that the dates are in range and the enum values are valid. CacheKey folds the
 * result-affecting values into one string. SetRequestedFields must run before CacheKey is read,
 * because string.Join throws on a null RequestedFields, and likewise on a null Symbols.
 */
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using System;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal class PriceHistoryWithForecastRequestParameters : RequestParameters
    {
        /// <summary>
        /// Symbols may contain repeats. CacheKey keeps the repeats, while GetData fetches each
        /// symbol only once.
        /// </summary>
        public string[] Symbols { get; set; }

        public string PriceCalculationType { get; set; }

        [DateInRangeValidation(nameof(StartDate))]
        public DateTimeOffset StartDate { get; set; }

        [DateInRangeValidation(nameof(EndDate))]
        [DateGreaterThenOtherValidation(nameof(StartDate))]
        public DateTimeOffset EndDate { get; set; }

        [EnumValidation(typeof(FillSetting), CommonValues.Parameters.FillSettingName)]
        public FillSetting FillSetting { get; set; }

        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        [EnumValidation(typeof(Order), CommonValues.Parameters.AscendingDescendingName)]
        public Order Order { get; set; }

        public string TargetCurrency { get; set; }

        public string TargetUnitOfMeasure { get; set; }

        public bool IncludePreliminary { get; set; }

        public string ForecastType { get; set; }

        /// <summary>
        /// This flag goes both to the API request and to the subclass's GetPriceData, where it
        /// decides how preliminary prices are handled.
        /// </summary>
        public bool HidePreliminary { get; set; }

        public string FieldReturned { get; set; }

        /// <summary>
        /// The cache key joins the parameters with separators, so symbols "AB","C" and "A","BC",
        /// or a currency and unit that run together alike, give two keys. Any new parameter that
        /// changes the result must be added here or stale data is served.
        /// </summary>
        public override string CacheKey => string.Join("|", base.CacheKey, string.Join(";", Symbols), StartDate.Date.ToString()
                                                         , EndDate.Date.ToString(), PriceCalculationType, FillSetting.ToString()
                                                         , TargetCurrency, TargetUnitOfMeasure, IncludePreliminary.ToString()
                                                         , ForecastType, HidePreliminary.ToString(), FieldReturned
                                                         , string.Join(";", RequestedFields));

        /// <summary>
        /// This can be set only through SetRequestedFields, and FillMacro reads element 0, so it
        /// must not be empty.
        /// </summary>
        public string[] RequestedFields { get; private set; }

        public void SetRequestedFields(string[] fields, string priceCalculationType, bool? hidePreliminary = null)
        {
            // A caller's non-empty list is used exactly as given. A null or empty list falls back
            // to a default list.
            if (fields != null && fields.Length > 0)
            {
                RequestedFields = fields;
                return;
            }

            // The default calculation type gets the list without "Period". Any other type gets the
            // list with "Period" placed after "AssessmentDate".
            RequestedFields = PriceCalculationTypeHelper.IsDefault(priceCalculationType)
                ? DefaultResponseFields
                : DefaultResponseFieldsWithPeriod;   
        }

        private static string[] DefaultResponseFields { get; } = {
            "Date",
            "AssessmentDate",
            "Low",
            "Mid",
            "High",
            "Currency",
            "UnitOfMeasure",
            "Product",
            "Location",
            "Incoterm",
            "Commodity",
            "Description"
        };

        /// <summary>
        /// This list differs from DefaultResponseFields only by its "Period" entry.
        /// </summary>
        internal static string[] DefaultResponseFieldsWithPeriod { get; } =
            {
            "Date",
            "AssessmentDate",
            "Period",
            "Low",
            "Mid",
            "High",
            "Currency",
            "UnitOfMeasure",
            "Product",
            "Location",
            "Incoterm",
            "Commodity",
            "Description"
        };
    }
}
