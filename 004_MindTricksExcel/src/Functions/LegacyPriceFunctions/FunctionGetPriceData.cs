/*
 * The dated variant of the legacy price function: it keeps the base's instrument lookup and field
 * extraction, and overrides only the price request to send the parameters' Date.
 */
using ExcelDna.Integration;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Models.ViewModels;
using System.Threading.Tasks;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    class FunctionGetPriceData : FunctionGetLatestPriceData<PriceDataRequestParameters>
    {
        /// <summary>
        /// This constant hides the inherited FunctionName inside this class. The price request is
        /// therefore tagged "GetPriceData", while the base's instrument request still uses
        /// "GetLatestPriceData".
        /// </summary>
        private const string FunctionName = nameof(GetPriceData);

        public FunctionGetPriceData(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache, requestQueue) { }

        protected override Task<(IApiPrice price, object error)> GetPriceData(PriceDataRequestParameters parameters) => RequestQueue.AddPriceRequest(parameters.Symbol, FunctionName, parameters.Date);
    }
}
