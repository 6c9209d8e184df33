/*
 * Legacy GetFieldsData: the parameters carry only a direction. GetData returns a fixed list of
 * eight field names without calling any API. FillMacro returns the first name as the calling
 * cell's value and writes the remaining names as headers beside it, in the direction opposite to
 * the one requested.
 */
using System;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using static Mind.Tricks.Excel.Telemetry.Logging;
using System.Threading.Tasks;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class FieldsDataRequestParameters : RequestParameters
    {
        /// <summary>
        /// Direction must be a defined value of the Direction enum, or validation blocks the call.
        /// </summary>
        [Validation.EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }
    }

    class FunctionGetFieldsData : ExcelFunctionBase<FieldsDataRequestParameters, string[]>
    {
        protected override string FunctionName { get; } = "GetFieldsData";

        public FunctionGetFieldsData(ApiCache apiCache) : base(apiCache)
        {
        }

        protected override object FillMacro(ExcelReference caller, FieldsDataRequestParameters parameters, string[] fieldsNames)
        {
            string cellIdentifier = parameters.GetCellBoundUniqueKey(caller);
            // The headers are written from the second name onward, because the calling cell itself
            // holds the first.
            ExcelFillHelper.ExecuteWithLoopProtection(() =>
                    ExcelFillHelper.InsertHeaders(caller, fieldsNames.AsSpan(1), parameters.Direction.Toggle()),
                cellIdentifier);

            // With the fixed list, "Low" becomes the cell value and "Mid" through "AssessmentDate"
            // fill the seven cells after it.
            return fieldsNames[0];
        }

        protected override Task<(string[] requestedData, object error)> GetData(FieldsDataRequestParameters parameters)
        {
            // The task is already complete, so after the first call RequestDataAsync caches it and
            // later calls are served directly from ApiCache.
            return Task.FromResult((_requestedFields, (object)null));
        }

        private static readonly string[] _requestedFields =
        {
            "Low",
            "Mid",
            "High",
            "Location",
            "Currency",
            "UnitOfMeasure",
            "Incoterm",
            "AssessmentDate"
        };
    }
}
