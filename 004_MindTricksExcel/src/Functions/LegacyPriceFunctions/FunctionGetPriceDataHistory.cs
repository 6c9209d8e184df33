using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using PririVo.Tricks.Api.Domain.Prices;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;

namespace Mind.Tricks.Excel.Functions.LegacyPriceFunctions
{
    /// <summary>
    ///     Executes the data retrieval of Price data history. Uses the Price History API endpoint to get the data and
    ///     outputs the <see cref="IApiPrice" />
    /// </summary>
    internal class FunctionGetPriceDataHistory : ExcelFunctionBase<PriceDataHistoryRequestParameters, List<(IApiPrice, ApiInstrument)>>
    {
        private readonly ApiRequestQueue _requestQueue;

        /// <summary>
        /// Gets the name of the function. Name value is <c>GetPriceDataHistory</c>
        /// </summary>
        protected override string FunctionName { get; } = "GetPriceDataHistory";

        /// <summary>
        ///     Default constructor
        /// </summary>
        /// <param name="apiCache">Cache in which data will be stored</param>
        /// <param name="requestQueue">Queue in which data will be stored for request</param>
        public FunctionGetPriceDataHistory(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            _requestQueue = requestQueue;
        }

        /// <summary>
        ///     Filling of the value on excel cell
        /// </summary>
        /// <param name="caller">Calling cell</param>
        /// <param name="parameters">Request parameters</param>
        /// <param name="data">Data for filling in excel cell</param>
        protected override object FillMacro(ExcelReference caller, PriceDataHistoryRequestParameters parameters, List<(IApiPrice, ApiInstrument)> data)
        {
            // Each price is paired with the same instrument, so every view model carries the
            // instrument details next to its own price values.
            var priceWithDetails = data.Select(tuple => new LegacyPriceViewModel(tuple.Item1, tuple.Item2));

            // Any order other than Ascending, including an unset value, sorts newest first. ToList
            // fixes the order once so the fill below enumerates it only once.
            var orderedModels = parameters.Order == Order.Ascending
                ? priceWithDetails.OrderBy(p => p.Date).ToList()
                : priceWithDetails.OrderByDescending(p => p.Date).ToList();

            ExcelFillHelper.ExecuteWithLoopProtection(() =>
            {
                // Headers skip the first requested field because that field is the value this
                // function returns into the calling cell itself; the rest spill out beside it.
                ExcelFillHelper.InsertHeaders(caller, parameters.RequestedFields.AsSpan(1), parameters.Direction);
                // Values get the full field list, so row columns line up with the header span that
                // starts one cell after the caller.
                ExcelFillHelper.InsertValues(caller, parameters.RequestedFields, orderedModels, parameters.Direction);
            }, parameters.GetCellBoundUniqueKey(caller));

            // Throws if RequestedFields is empty; the fill above also relies on at least one
            // field.
            return parameters.RequestedFields[0];
        }

        /// <summary>
        /// Gets the data for calculation (from Api, cache, etc.). Retrieves historic price data and the instrument for a given symbol.
        /// Requests are added to the request queue.
        /// </summary>
        /// <param name="parameters">Request parameters</param>
        /// <returns>Returns the list of prices paired with their instrument for calculation.</returns>
        protected override async Task<(List<(IApiPrice, ApiInstrument)> requestedData, object error)> GetData(PriceDataHistoryRequestParameters parameters)
        {
            // Both requests are queued before either is awaited so they can run at the same time
            // rather than one after the other.
            var priceDataTask = _requestQueue.AddPriceHistoryRequestAsync(FunctionName, 
                parameters.Symbol, parameters.StartDate, parameters.EndDate);

            var instrumentTask = _requestQueue.AddInstrumentRequest(parameters.Symbol, FunctionName);

            // A price error is reported first, even when the instrument request also failed.
            var (priceData, _, priceError) = await priceDataTask;
            if (priceError != null)
                return (null, priceError);

            var (instrumentData, instrumentError) = await instrumentTask;
            if (instrumentError != null)
                return (null, instrumentError);

            // An empty price history yields an empty list, not an error.
            var list = priceData
                .Select(price => (price, instrumentData))
                .ToList();

            return (list, null);
        }
    }
}
