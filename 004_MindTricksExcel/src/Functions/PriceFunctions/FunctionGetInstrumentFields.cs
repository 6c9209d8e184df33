/*
 * Supplies a fixed catalogue of price field names and lays them out on the sheet from the calling
 * cell, without any request to a server. GetData returns the static _requestedFields array as an
 * already completed task with no error. FillMacro inserts every name after the first as headers
 * and returns the first name as the caller's own value. The names are taken from
 * PriceViewModelBase through the ApiGranularPrice alias, so they follow that type's property
 * names.
 */
using ExcelDna.Integration;
using System.Threading.Tasks;
using System;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.DataStreaming;
using ApiGranularPrice = Mind.Tricks.Excel.Models.ViewModels.PriceViewModelBase;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    class InstrumentFieldsRequestParameters : RequestParameters
    {
        [NotEmptyValidation(nameof(Symbol))]
        public string Symbol { get; set; }

        /// <summary>
        /// Must be a value of the Direction enum. It chooses the axis that FillMacro passes,
        /// toggled, to the header insertion.
        /// </summary>
        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }
    }

    /// <summary>
    /// The result type is the array of names itself, so no API model sits between GetData and
    /// FillMacro.
    /// </summary>
    class FunctionGetInstrumentFields : ExcelFunctionBase<InstrumentFieldsRequestParameters, string[]>
    {
        /// <summary>
        /// Initialised once per instance from the shared constant in CommonValues.
        /// </summary>
        protected override string FunctionName { get; } = CommonValues.Functions.GetInstrumentFieldsName;


        /// <summary>
        /// Needs only the cache for the base class. Unlike the other price functions, it takes no
        /// REST client or request queue because its data is built in.
        /// </summary>
        public FunctionGetInstrumentFields(ApiCache apiCache) : base(apiCache)
        {
        }


        /// <summary>
        /// Receives the array that GetData produced. The array must hold at least one name, because
        /// index 0 is read unconditionally at the end.
        /// </summary>
        protected override object FillMacro(ExcelReference caller, InstrumentFieldsRequestParameters parameters, string[] fieldsNames)
        {
            // The key is built from these parameters and the calling cell, so the protection below
            // is tied to this formula location and these inputs.
            var cellBoundKey = parameters.GetCellBoundUniqueKey(caller);
            // Header insertion writes to cells other than the caller, so it runs inside
            // ExecuteWithLoopProtection under the key built above.
            ExcelFillHelper.ExecuteWithLoopProtection(() =>
            {
                // AsSpan(1) skips the first name without copying the array. With the list Date,
                // AssessmentDate, Period and so on, the caller cell shows Date and the inserted
                // headers start at AssessmentDate. The direction is passed through Toggle(),
                // whereas FunctionGetInstruments passes its Direction unchanged.
                ExcelFillHelper.InsertHeaders(caller, fieldsNames.AsSpan(1), parameters.Direction.Toggle());
            }, cellBoundKey);

            // The first name is the formula's return value, so the caller cell and the inserted
            // headers together show the whole list.
            return fieldsNames[0];
        }


        /// <summary>
        /// Never fails and never awaits. The same static array instance is handed out on every
        /// call, so nothing downstream may modify it.
        /// </summary>
        protected override Task<(string[] requestedData, object error)> GetData(InstrumentFieldsRequestParameters parameters)
        {
            // The cast gives the null a type, which lets Task.FromResult infer Task<(string[],
            // object)>.
            return Task.FromResult((_requestedFields, (object)null));
        }


        /// <summary>
        /// The order here is the order on the sheet. It runs from current price values and
        /// metadata, through change values, descriptions and codes, then the contract codes and
        /// forward months for M1 to M9, then the contract month and year, and last the low, mid,
        /// high and change values for M1 to M9. Because nameof is used, renaming a
        /// PriceViewModelBase property changes the name shown, and removing one breaks the build
        /// rather than the sheet.
        /// </summary>
        private static readonly string[] _requestedFields = new[]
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
            nameof(ApiGranularPrice.Source),
            nameof(ApiGranularPrice.Incoterm),
            nameof(ApiGranularPrice.Commodity),
            nameof(ApiGranularPrice.PriceType),
            nameof(ApiGranularPrice.Frequency),
            nameof(ApiGranularPrice.Status),
            nameof(ApiGranularPrice.Correction),
            nameof(ApiGranularPrice.PreliminaryPrice),
            nameof(ApiGranularPrice.PricingRationale),
            nameof(ApiGranularPrice.LowChange),
            nameof(ApiGranularPrice.LowChangeProportion),
            nameof(ApiGranularPrice.MidChange),
            nameof(ApiGranularPrice.MidChangeProportion),
            nameof(ApiGranularPrice.MidChangeNonPreliminaryProportion),
            nameof(ApiGranularPrice.HighChange),
            nameof(ApiGranularPrice.HighChangeProportion),
            nameof(ApiGranularPrice.Description),
            nameof(ApiGranularPrice.ShortDescription),
            nameof(ApiGranularPrice.LaunchDate),
            nameof(ApiGranularPrice.LegacyCode),
            nameof(ApiGranularPrice.ExchangeContractCode),
            nameof(ApiGranularPrice.M1ExchangeContractCode),
            nameof(ApiGranularPrice.M2ExchangeContractCode),
            nameof(ApiGranularPrice.M3ExchangeContractCode),
            nameof(ApiGranularPrice.M4ExchangeContractCode),
            nameof(ApiGranularPrice.M5ExchangeContractCode),
            nameof(ApiGranularPrice.M6ExchangeContractCode),
            nameof(ApiGranularPrice.M7ExchangeContractCode),
            nameof(ApiGranularPrice.M8ExchangeContractCode),
            nameof(ApiGranularPrice.M9ExchangeContractCode),
            nameof(ApiGranularPrice.M1ForwardMonth),
            nameof(ApiGranularPrice.M2ForwardMonth),
            nameof(ApiGranularPrice.M3ForwardMonth),
            nameof(ApiGranularPrice.M4ForwardMonth),
            nameof(ApiGranularPrice.M5ForwardMonth),
            nameof(ApiGranularPrice.M6ForwardMonth),
            nameof(ApiGranularPrice.M7ForwardMonth),
            nameof(ApiGranularPrice.M8ForwardMonth),
            nameof(ApiGranularPrice.M9ForwardMonth),
            nameof(ApiGranularPrice.ExchangeContract),
            nameof(ApiGranularPrice.ExchangeContractMonth),
            nameof(ApiGranularPrice.ExchangeContractYear),
            nameof(ApiGranularPrice.M1ExchangeContractMonth),
            nameof(ApiGranularPrice.M1ExchangeContractYear),
            nameof(ApiGranularPrice.M2ExchangeContractMonth),
            nameof(ApiGranularPrice.M2ExchangeContractYear),
            nameof(ApiGranularPrice.M3ExchangeContractMonth),
            nameof(ApiGranularPrice.M3ExchangeContractYear),
            nameof(ApiGranularPrice.M4ExchangeContractMonth),
            nameof(ApiGranularPrice.M4ExchangeContractYear),
            nameof(ApiGranularPrice.M5ExchangeContractMonth),
            nameof(ApiGranularPrice.M5ExchangeContractYear),
            nameof(ApiGranularPrice.M6ExchangeContractMonth),
            nameof(ApiGranularPrice.M6ExchangeContractYear),
            nameof(ApiGranularPrice.M7ExchangeContractMonth),
            nameof(ApiGranularPrice.M7ExchangeContractYear),
            nameof(ApiGranularPrice.M8ExchangeContractMonth),
            nameof(ApiGranularPrice.M8ExchangeContractYear),
            nameof(ApiGranularPrice.M9ExchangeContractMonth),
            nameof(ApiGranularPrice.M9ExchangeContractYear),
            nameof(ApiGranularPrice.M1Low),
            nameof(ApiGranularPrice.M1Mid),
            nameof(ApiGranularPrice.M1High),
            nameof(ApiGranularPrice.M1LowChange),
            nameof(ApiGranularPrice.M1MidChange),
            nameof(ApiGranularPrice.M1HighChange),
            nameof(ApiGranularPrice.M2Low),
            nameof(ApiGranularPrice.M2Mid),
            nameof(ApiGranularPrice.M2High),
            nameof(ApiGranularPrice.M2LowChange),
            nameof(ApiGranularPrice.M2MidChange),
            nameof(ApiGranularPrice.M2HighChange),
            nameof(ApiGranularPrice.M3Low),
            nameof(ApiGranularPrice.M3Mid),
            nameof(ApiGranularPrice.M3High),
            nameof(ApiGranularPrice.M3LowChange),
            nameof(ApiGranularPrice.M3MidChange),
            nameof(ApiGranularPrice.M3HighChange),
            nameof(ApiGranularPrice.M4Low),
            nameof(ApiGranularPrice.M4Mid),
            nameof(ApiGranularPrice.M4High),
            nameof(ApiGranularPrice.M4LowChange),
            nameof(ApiGranularPrice.M4MidChange),
            nameof(ApiGranularPrice.M4HighChange),
            nameof(ApiGranularPrice.M5Low),
            nameof(ApiGranularPrice.M5Mid),
            nameof(ApiGranularPrice.M5High),
            nameof(ApiGranularPrice.M5LowChange),
            nameof(ApiGranularPrice.M5MidChange),
            nameof(ApiGranularPrice.M5HighChange),
            nameof(ApiGranularPrice.M6Low),
            nameof(ApiGranularPrice.M6Mid),
            nameof(ApiGranularPrice.M6High),
            nameof(ApiGranularPrice.M6LowChange),
            nameof(ApiGranularPrice.M6MidChange),
            nameof(ApiGranularPrice.M6HighChange),
            nameof(ApiGranularPrice.M7Low),
            nameof(ApiGranularPrice.M7Mid),
            nameof(ApiGranularPrice.M7High),
            nameof(ApiGranularPrice.M7LowChange),
            nameof(ApiGranularPrice.M7MidChange),
            nameof(ApiGranularPrice.M7HighChange),
            nameof(ApiGranularPrice.M8Low),
            nameof(ApiGranularPrice.M8Mid),
            nameof(ApiGranularPrice.M8High),
            nameof(ApiGranularPrice.M8LowChange),
            nameof(ApiGranularPrice.M8MidChange),
            nameof(ApiGranularPrice.M8HighChange),
            nameof(ApiGranularPrice.M9Low),
            nameof(ApiGranularPrice.M9Mid),
            nameof(ApiGranularPrice.M9High),
            nameof(ApiGranularPrice.M9LowChange),
            nameof(ApiGranularPrice.M9MidChange),
            nameof(ApiGranularPrice.M9HighChange),
        };
    }
}
