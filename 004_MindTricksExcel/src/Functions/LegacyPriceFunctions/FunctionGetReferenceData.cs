using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    /// <summary>
    ///     defines <see cref="ReferenceDataRequestParameters" />
    /// </summary>
    internal class ReferenceDataRequestParameters : RequestParameters
    {
        /// <summary>
        ///     fields to request
        /// </summary>
        public static string[] ResponseFields { get; } = new[]
        {
            "Symbol", "Product", "Description", "Location", "Currency", "UnitOfMeasure", "Incoterm",
        };

        /// <summary>
        ///     Direction to fill
        /// </summary>
        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }

        /// <summary>Filter over <see cref="ApiInstrument.Description" />, on case insensitive will show containing
        ///     instruments</summary>
        public string Filter { get; set; }
    }

    /// <summary>
    /// Lists instruments whose description contains the filter text, one instrument per row or
    /// column, with fixed reference fields.
    /// </summary>
    internal class FunctionGetReferenceData : ExcelFunctionBase<ReferenceDataRequestParameters, List<ApiInstrument>>
    {
        private readonly ApiRequestQueue _requestQueue;

        /// <summary>
        /// Gets the name of the function. Name value is <c>GetReferenceData</c>
        /// </summary>
        protected override string FunctionName { get; } = "GetReferenceData";

        /// <summary>
        ///     Default constructor
        /// </summary>
        /// <param name="apiCache">Cache in which data will be stored</param>
        /// <param name="requestQueue">Queue in which data will be stored for request</param>
        public FunctionGetReferenceData(ApiCache apiCache, ApiRequestQueue requestQueue) :
            base(apiCache)
        {
            _requestQueue = requestQueue;
        }

        /// <summary>
        ///     Filling of the value on excel cell
        /// </summary>
        /// <param name="caller">Calling cell</param>
        /// <param name="parameters">Request parameters</param>
        /// <param name="instruments">Data for filling in excel cell</param>
        protected override object FillMacro(ExcelReference caller, ReferenceDataRequestParameters parameters, List<ApiInstrument> instruments)
        {
            var filteredInstruments = instruments
                .Where(instrument => instrument.Description.IndexOf(parameters.Filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                .Select(instrument => new LegacyInstrumentViewModel(instrument))
                .ToList();

            // Returning early leaves the sheet untouched when nothing matches, so no headers are
            // written with no rows under them.
            if (filteredInstruments.Count == 0)
                return CommonValues.Messages.Errors.NoInstrumentsForFilter;

            var key = parameters.GetCellBoundUniqueKey(caller);
            ExcelFillHelper.ExecuteWithLoopProtection(() =>
            {
                // As with price history, the first response field (Symbol) is returned into the
                // caller cell, so headers start from the second field.
                ExcelFillHelper.InsertHeaders(caller, ReferenceDataRequestParameters.ResponseFields.AsSpan(1), parameters.Direction);
                ExcelFillHelper.InsertValues(caller, ReferenceDataRequestParameters.ResponseFields, filteredInstruments, parameters.Direction);
            }, key);

            // The caller cell shows the Symbol header; the values below or beside it come from
            // InsertValues.
            return ReferenceDataRequestParameters.ResponseFields[0];
        }

        /// <summary>
        /// Gets the data for calculation (from Api, cache, etc.)
        /// </summary>
        /// <param name="parameters">Request parameters</param>
        /// <returns>Returns the instruments data
        /// For Error data returned as null. Null should be returned in case we do not have symbols availiable. Function returns proper response for null. </returns>
        protected override Task<(List<ApiInstrument> requestedData, object error)> GetData(ReferenceDataRequestParameters parameters)
        {
            // All instruments are fetched with no symbol, and filtering happens only at fill time,
            // so a change to Filter needs no new request.
            return _requestQueue.AddInstrumentsRequest(FunctionName);
        }
    }
}
