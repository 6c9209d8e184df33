/*
 * Implements spreadsheet functions that return the conversion ids available for an instrument
 * symbol. GetData resolves the symbol through the request queue, then awaits a map from source id
 * to sorted conversion ids. That map is built once from reference data and kept in ApiCache as a
 * task. GetAvailableConversions picks the instrument's entry using the subclass's
 * GetConversionSourceId. FillMacro writes the first id into the calling cell and inserts the rest
 * as headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.ResponseModels;
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Data.Domain.Models.References;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Helpers;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.Functions
{
    internal abstract class ConversionFunctionBase<TParameters, TConvertibleReferenceData>
        : ExcelFunctionBase<TParameters, string[]>
        where TParameters : AvailableConversionsParameters
        where TConvertibleReferenceData : ConvertibleReferenceData
    {
        /// <summary>
        /// The returned id must be a key of the conversions map; an id that is absent gives the
        /// no-data server error.
        /// </summary>
        protected abstract string GetConversionSourceId(ApiInstrument instrument);

        private readonly ApiRequestQueue _requestQueue;

        protected ConversionFunctionBase(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            _requestQueue = requestQueue;
        }

        /// <summary>
        /// Example: data ["EUR", "GBP", "USD"] puts EUR in the calling cell and inserts GBP and USD
        /// as headers in the toggled direction. Data is never empty here, because
        /// GetAvailableConversions turns an empty list into an error.
        /// </summary>
        protected override object FillMacro(ExcelReference caller, TParameters parameters, string[] data)
        {
            var uniqueDimensionalKey = parameters.GetCellBoundUniqueKey(caller);
            ExcelFillHelper.ExecuteWithLoopProtection(
                () =>
                {
                    ExcelFillHelper.InsertHeaders(
                        caller,
                        data.AsSpan(1),
                        parameters.Direction.Toggle());
                },
                uniqueDimensionalKey);
            return data[0];
        }

        protected override async Task<(string[] requestedData, object error)> GetData(TParameters parameters)
        {
            var (instrument, symbolError) = await _requestQueue.AddInstrumentRequest(parameters.Symbol, FunctionName);

            if (symbolError != null)
                return (null, symbolError);

            // The map is cached as a task before it finishes, so later calls await the same task
            // instead of requesting the reference data again.
            if (!ApiCache.TryGet(
                    parameters.AvailableConversionsCacheKey,
                    out Task<(Dictionary<string, string[]> response, object errorMessage)> mapTask))
            {
                mapTask = RequestAvailableConversionsMap(parameters.ReferenceDataType);
                ApiCache.Set(parameters.AvailableConversionsCacheKey, mapTask);
            }

            return await GetAvailableConversions(instrument, mapTask);
        }

        private async Task<(Dictionary<string, string[]> response, object errorMessage)>
            RequestAvailableConversionsMap(ReferenceDataType referenceDataType)
        {
            var (response, error) = await _requestQueue.AddReferenceDataRequest(referenceDataType);

            if (error != null)
                return (null, error);

            // Only the first reference group is read. A missing References list or an empty list
            // both give the no-data server error.
            var instrumentTypeReferences = response.References?.FirstOrDefault()?.Items;

            if (instrumentTypeReferences == null)
                return (null, CommonValues.Messages.Errors.ServerError(CommonValues.Messages.Errors.NoData));

            // Every item must be a TConvertibleReferenceData or the cast throws. Ids must also be
            // unique, because ToDictionary throws on a repeated key.
            var conversions = instrumentTypeReferences
                .ToDictionary(
                    item => item.Id,
                    item => ((TConvertibleReferenceData) item).AvailableConversionIds.OrderBy(id => id).ToArray());

            return (conversions, null);
        }

        private async Task<(string[] data, object errorMessage)> GetAvailableConversions(
            ApiInstrument instrument,
            Task<(Dictionary<string, string[]> response, object errorMessage)> mapTask)
        {
            var (availableConversionsMap, error) = await mapTask;

            if (error != null)
                return (null, error);

            if (!availableConversionsMap.TryGetValue(
                GetConversionSourceId(instrument),
                out var availableConversions))
            {
                return (null, CommonValues.Messages.Errors.ServerError(CommonValues.Messages.Errors.NoData));
            }

            // An instrument found in the map but with no conversions gets a message naming its
            // symbol, which also keeps FillMacro's data[0] valid.
            if (availableConversions.Length == 0)
            {
                return (
                    null,
                    CommonValues.Messages.Errors.NoAvailableConversionsFor(instrument.Symbol));
            }

            return (availableConversions, null);
        }
    }
}
