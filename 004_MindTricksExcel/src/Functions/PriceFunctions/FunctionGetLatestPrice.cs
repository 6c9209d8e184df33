using System;
using System.Threading.Tasks;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using PririVo.Tricks.Api.Domain.Prices;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Models.ViewModels;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    /// Base class for getting latest price
    /// </summary>
    internal class FunctionGetLatestPrice<TParameters> : ExcelFunctionBase<TParameters, (IApiPrice Price, ApiInstrument Instrument)>
        where TParameters : LatestPriceRequestParameters
    {
        /// <summary>
        /// Queue in which data will be stored for request to know which data should be requested from API
        /// </summary>
        protected readonly ApiRequestQueue RequestQueue;

        /// <summary>
        /// Gets the name of the function. Name value is <c>GetLatestPrice</c>
        /// </summary>
        protected override string FunctionName { get; } = CommonValues.Functions.GetLatestPriceName;

        /// <summary>
        /// Default constructor for getting data from external services
        /// </summary>
        /// <param name="apiCache">Cache in which data will be stored</param>
        /// <param name="requestQueue">Queue in which data will be stored for request to know which data should be requested from API</param>
        public FunctionGetLatestPrice(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            RequestQueue = requestQueue;
        }

        /// <inheritdoc/>
        protected override object FillMacro(ExcelReference caller, TParameters parameters, (IApiPrice Price, ApiInstrument Instrument) data)
        {
            // Conversion to the target currency and unit of measure is applied in the view model;
            // null targets go in unchanged.
            var price = new PriceViewModel(data.Price, data.Instrument,
                    parameters.TargetCurrency,
                    parameters.TargetUnitOfMeasure);

            var result = price.GetPropertyValue(parameters.Field);

            // The cell format is chosen from the type of the value, so a date or a number shows in
            // a matching format.
            caller.SetCellFormat(result);

            return result;
        }

        /// <inheritdoc/>
        protected virtual Task<(IApiPrice Price, object Error)> GetPriceData(TParameters parameters)
        {
            // default(DateTimeOffset) means no date, which asks for the latest price.
            return RequestQueue.AddPriceRequest(parameters.Symbol, FunctionName, default(DateTimeOffset), 
                parameters.PriceCalculationType, parameters.TargetCurrency, parameters.TargetUnitOfMeasure);
        }

        /// <inheritdoc/>
        protected override async Task<((IApiPrice Price, ApiInstrument Instrument) requestedData, object error)> GetData(TParameters parameters)
        {
            // The price is awaited before the instrument is requested, so the two run one after
            // the other and a price error skips the instrument call.
            var (price, priceError) = await GetPriceData(parameters);
            if (priceError != null)
                return (default, priceError);

            var (instrument, instrumentError) = await RequestQueue.AddInstrumentRequest(parameters.Symbol, FunctionName);
            if (instrumentError != null)
                return (default, instrumentError);

            return ((price, instrument), null);
        }
    }
}
