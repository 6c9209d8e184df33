using Mind.Tricks.Excel.DataStreaming;
using System.Threading.Tasks;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using PririVo.Tricks.Api.Domain.Prices;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    /// Retrieves a the price value of a given symbol and set of filters and field parameter retrieved in Excel.
    /// </summary>
    /// <example> GetPrice("BHPIB1","20220221","Avg","Bid","AUD","Tonne","Value")</example>
    internal class FunctionGetPrice : FunctionGetLatestPrice<PriceRequestParameters>
    {
        /// <summary>
        /// This const hides the inherited FunctionName property only inside this class. The base
        /// class still reports GetLatestPrice, and only the price request below uses GetPrice.
        /// </summary>
        private const string FunctionName = CommonValues.Functions.GetPriceName;

        /// <summary>
        /// Default constructor for getting data from external services
        /// </summary>
        /// <param name="apiCache">Cache in which data will be stored</param>
        /// <param name="requestQueue">Queue in which data will be stored for request to know which data should be requested from API</param>
        public FunctionGetPrice(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache, requestQueue)
        {
        }

        /// <inheritdoc/>
        protected override Task<(IApiPrice Price, object Error)> GetPriceData(PriceRequestParameters parameters)
        {
            // Same as the latest price request, but with the validated Date in place of the unset
            // date.
            return RequestQueue.AddPriceRequest(parameters.Symbol, FunctionName, parameters.Date, 
                parameters.PriceCalculationType, parameters.TargetCurrency, parameters.TargetUnitOfMeasure);
        }
    }
}
