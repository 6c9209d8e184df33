using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    /// <summary>
    ///     Executes the data retrieval of price calculation types.
    ///     Gets the instrument and outputs the price calculation types available for given symbol
    /// </summary>
    internal class FunctionGetPriceCalculationTypes : ExcelFunctionBase<PriceCalculationTypeRequestParameters, ApiInstrument>
    {
        private readonly ApiRequestQueue _requestQueue;

        /// <summary>
        /// Actual is always listed first, before the instrument's own calculation types, so an
        /// instrument without any still returns Actual.
        /// </summary>
        private static readonly IReadOnlyCollection<string> s_actualsPriceCalculationType = new[] { "Actual" };

        /// <summary>
        /// Gets the name of the function. Name value is <c>GetPriceCalculationTypes</c>
        /// </summary>
        protected override string FunctionName { get; } = CommonValues.Functions.GetPriceCalculationTypesName;

        /// <summary>
        ///     Default constructor
        /// </summary>
        /// <param name="apiCache">Cache in which data will be stored</param>
        /// <param name="requestQueue">Queue in which data will be stored for request</param>
        public FunctionGetPriceCalculationTypes(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            _requestQueue = requestQueue;
        }

        /// <inheritdoc/>
        protected override object FillMacro(ExcelReference caller, PriceCalculationTypeRequestParameters parameters, ApiInstrument data)
        {
            var key = parameters.GetCellBoundUniqueKey(caller);

            // A null id list is treated as empty and still gives the single Actual entry.
            var priceCalculationTypeIds = data.PriceCalculationTypeIds == null ?
                Enumerable.Empty<string>() :
                data.PriceCalculationTypeIds.Select(priceCalculationTypeId => priceCalculationTypeId.ToString());

            var priceCalculationTypes = s_actualsPriceCalculationType
                .Concat(priceCalculationTypeIds)
                .ToArray();

            ExcelFillHelper.ExecuteWithLoopProtection(() =>
            {
                // The direction is toggled, so the types run across the fill direction; vertical
                // fill lays them out horizontally.
                ExcelFillHelper.InsertHeaders(caller, priceCalculationTypes.AsSpan(1),
                    DirectionHelper.Toggle(parameters.Direction));
            }, key);

            // Actual is always returned into the caller cell, and the remaining types follow it.
            return priceCalculationTypes[0];
        }

        /// <inheritdoc/>
        protected override async Task<(ApiInstrument requestedData, object error)> GetData(PriceCalculationTypeRequestParameters parameters)
        {
            var (instrument, instrumentError) = await _requestQueue.AddInstrumentRequest(parameters.Symbol, FunctionName);
            if (instrumentError != null)
                return (null, instrumentError);

            return (instrument, null);
        }
    }
}
