/*
 * The legacy latest-price function, generic over its parameter type so the dated price function
 * can reuse it. GetData starts a price request and an instrument request on the shared queue, then
 * awaits them, price first. Either error yields an all-null pair, which makes the base class show
 * that error. FillMacro wraps both results in LegacyPriceViewModel, reads the requested Field, and
 * applies a cell format to the caller based on that value.
 */
using ExcelDna.Integration;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Models.ViewModels;
using System;
using System.Threading.Tasks;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class FunctionGetLatestPriceData<TParameters> : ExcelFunctionBase<TParameters, (IApiPrice price, ApiInstrument instrument)>
        where TParameters : LatestPriceDataRequestParameters
    {
        protected readonly ApiRequestQueue RequestQueue;
        protected override string FunctionName { get; } = "GetLatestPriceData";

        public FunctionGetLatestPriceData(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            RequestQueue = requestQueue;
        }

        protected override object FillMacro(ExcelReference caller, TParameters parameters, (IApiPrice price, ApiInstrument instrument) data)
        {
            var viewModel = new LegacyPriceViewModel(data.price, data.instrument);
            var result = viewModel.GetPropertyValue(parameters.Field);

            caller.SetCellFormat(result);

            return result;
        }

        /// <summary>
        /// This is an override hook; the latest-price version passes default as the date, and the
        /// dated subclass supplies its Date.
        /// </summary>
        protected virtual Task<(IApiPrice price, object error)> GetPriceData(TParameters parameters) => RequestQueue.AddPriceRequest(parameters.Symbol, FunctionName, default);

        protected override async Task<((IApiPrice price, ApiInstrument instrument) requestedData, object error)> GetData(TParameters parameters)
        {
            var priceDataTask = GetPriceData(parameters);
            var instrumentDataTask = RequestQueue.AddInstrumentRequest(parameters.Symbol, FunctionName);
            // Both requests were started before this await, so they run at the same time. On a
            // price error the instrument task is left unawaited.
            var (price, priceError) = await priceDataTask;
            if (priceError != null)
            {
                // A (null, null) pair equals default, so ProcessResultTask returns priceError and
                // never calls FillMacro.
                return ((null, null), priceError);
            }

            var (instrument, instrumentError) = await instrumentDataTask;
            if (instrumentError != null)
            {
                return ((null, null), instrumentError);
            }

            return ((price, instrument), null);
        }
    }
}
