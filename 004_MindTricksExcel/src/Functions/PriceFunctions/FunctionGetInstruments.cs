/*
 * Lists instruments whose description contains a filter text and writes them to the sheet as a
 * table anchored at the calling cell. GetData hands the fetch to the shared ApiRequestQueue.
 * FillMacro filters the returned list, wraps each match in InstrumentViewModel, writes headers and
 * rows, and returns the first column name.
 */
using ExcelDna.Integration;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PririVo.Tricks.Api.Domain.Instruments;
using System;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;
using static Mind.Tricks.Excel.CommonValues;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.DataStreaming;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    class InstrumentsRequestParameters : RequestParameters
    {
        [EnumValidation(typeof(Direction), CommonValues.Parameters.VerticalHorizontalOrderName)]
        public Direction Direction { get; set; }


        public string Filter { get; set; }
    }

    class FunctionGetInstruments : ExcelFunctionBase<InstrumentsRequestParameters, List<ApiInstrument>>
    {
        protected override string FunctionName { get; } = CommonValues.Functions.GetInstrumentsName;

        private readonly ApiRequestQueue _requestQueue;

        public FunctionGetInstruments(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            _requestQueue = requestQueue;
        }


        protected override object FillMacro(ExcelReference caller, InstrumentsRequestParameters parameters, List<ApiInstrument> instruments)
        {
            // Instruments with a null Description are dropped, because the null-conditional
            // comparison is false. An empty Filter keeps every other instrument, because IndexOf
            // returns 0. Example: the filter "brent" keeps "Dated Brent" whatever the case.
            var filteredInstruments = instruments
                .Where(instrument => instrument.Description?.IndexOf(parameters.Filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                .Select(instrument => new InstrumentViewModel(instrument))
                .ToList();

            // With no match nothing is written, and the cell shows the message instead.
            if(filteredInstruments.Count == 0)
            {
                return Messages.Errors.NoInstrumentsForFilter;
            }

            var cellBoundKey = parameters.GetCellBoundUniqueKey(caller);
            ExcelFillHelper.ExecuteWithLoopProtection(() =>
            {
                // The headers skip the first field, which is the value returned to the caller
                // cell, while InsertValues gets the full field list.
                ExcelFillHelper.InsertHeaders(caller, _responseFields.AsSpan(1), parameters.Direction);
                ExcelFillHelper.InsertValues(caller, _responseFields, filteredInstruments, parameters.Direction);
            }, cellBoundKey);

            return _responseFields[0];
        }

        protected override Task<(List<ApiInstrument>, object)> GetData(InstrumentsRequestParameters parameters)
        {
            // The queue receives the function name, and the task it returns carries either the
            // instrument list or an error.
            return _requestQueue.AddInstrumentsRequest(FunctionName);
        }

        /// <summary>
        /// Column order of the table. Symbol comes first and is the value the formula returns.
        /// </summary>
        private readonly string[] _responseFields = new[]
        {
            nameof(ApiInstrument.Symbol),
            nameof(ApiInstrument.LegacyCode),
            nameof(ApiInstrument.Currency),
            nameof(ApiInstrument.UnitOfMeasure),
            nameof(ApiInstrument.Product),
            nameof(ApiInstrument.Location),
            nameof(ApiInstrument.Incoterm),
            nameof(ApiInstrument.Commodity),
            nameof(ApiInstrument.PriceType),
            nameof(ApiInstrument.Frequency),
            nameof(ApiInstrument.Source),
            nameof(ApiInstrument.Status),
            nameof(ApiInstrument.Description)
        };
    }
}
