/*
 * Fetches prices for many instrument requests in batched calls, on the same debounced base queue
 * as instruments. BundleRequests first splits pending entries by calculation type, target
 * currency, target unit, and dated versus undated. BundleRequestsBySymbolOrDate then cuts each
 * split greedily into bundles that share one date or one symbol, at most 100 each.
 * BundledPricesRequest turns a bundle into a REST request, and TryGetResponse or GetApiError then
 * resolve each original entry from the shared response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PririVo.Tricks.Api.Domain.Prices;
using PririVo.Tricks.Api.Domain.ResponseModels;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using RestSharp;

namespace Mind.Tricks.Excel.DataStreaming
{
    public class DebouncedPriceRequestQueue : DebouncedRequestQueue<IApiPrice, InstrumentPricesResponseModel, DebouncedPriceRequestQueue.DebouncedPriceRequestParameters>
    {
        public DebouncedPriceRequestQueue(IRestClient client, int threadLimit) : base(client, threadLimit)
        {
        }

        protected override IEnumerable<IEnumerable<DebouncedPriceRequestParameters>> BundleRequests(IEnumerable<DebouncedPriceRequestParameters> requestParams)
        {
            // First group requests by target currency and units of measure, and by whether they have a date, since there can only be one per bundled request
            // In the unusual cases where target currency or unit are different, this might cause additional calls to the API
            return requestParams
                .GroupBy(r => (r.PriceCalculationType, r.TargetCurrency, r.TargetUnitOfMeasure, r.Date == default(DateTimeOffset)))
                .SelectMany(BundleRequestsBySymbolOrDate);
        }

        private IEnumerable<IEnumerable<DebouncedPriceRequestParameters>> BundleRequestsBySymbolOrDate(IEnumerable<DebouncedPriceRequestParameters> requestParams)
        {
            var requestParamsLinkedList = new LinkedList<DebouncedPriceRequestParameters>(requestParams);

            // Make bundled requests until all of them are exhausted
            while (requestParamsLinkedList.Any())
            {
                // Find ideal symbol or date to do the bundling by
                var largestSymbolGroup = requestParamsLinkedList.GroupBy(r => r.Symbol).OrderByDescending(g => g.Count()).First();
                // Both counts are recomputed over the remaining entries on each pass. In an
                // undated group every date is the default, so the date group is the whole
                // remainder and wins every time, which makes those bundles plain chunks of 100.
                var largestDateGroup = requestParamsLinkedList.GroupBy(r => r.Date).OrderByDescending(g => g.Count()).First();
                
                // Prefer date when equal, and cap the bundle at 100 requests
                var chosenBundle = (largestDateGroup.Count() >= largestSymbolGroup.Count() ? largestDateGroup.AsEnumerable() : largestSymbolGroup.AsEnumerable()).Take(100).ToList();

                // Remove the items in this bundle to avoid an infinite loop
                foreach (var request in chosenBundle)
                {
                    // Remove drops the first node equal to the entry, which for this type means
                    // the same object.
                    requestParamsLinkedList.Remove(request);
                }

                yield return chosenBundle;
            }
        }

        protected override BundledRequest CreateRestRequest(IEnumerable<DebouncedPriceRequestParameters> requestParams) => new BundledPricesRequest(requestParams);

        protected override bool TryGetResponse(IRestResponse<InstrumentPricesResponseModel> apiResponse, DebouncedPriceRequestParameters requestParameters, out IApiPrice response)
        {
            var instrumentData = GetInstrumentPricesFromRestResponse(apiResponse, requestParameters);
            // With no date requested, the first price of the matched instrument is taken.
            // Otherwise both dates are formatted with the request date format and compared as
            // strings, so they match at that format's precision.
            response = instrumentData?.Prices?.FirstOrDefault(p => (requestParameters.Date == default(DateTimeOffset)
                                                                    || p.RequestedDate.ToString(CommonValues.RequestDateFormat) == requestParameters.Date.ToString(CommonValues.RequestDateFormat)));

            return response != null;
        }

        protected override object GetApiError(IRestResponse<InstrumentPricesResponseModel> apiResponse, DebouncedPriceRequestParameters requestParameters)
        {
            var responseApiError = apiResponse.Data?.InvalidInstruments?.FirstOrDefault(i => ApiRequestQueue.ErrorEqualityPredicate(i, requestParameters.Symbol))?.Message;
            if (!string.IsNullOrEmpty(responseApiError))
            {
                return CommonValues.Messages.Errors.Error(responseApiError);
            }

            var instrumentData = GetInstrumentPricesFromRestResponse(apiResponse, requestParameters);

            // If the instrument entry is present but has no matching price, the error is built
            // from its first available date and the requested date, type and currency. If the
            // entry is absent, the unknown error is returned.
            if (instrumentData != null)
            {
                // Return appropriate error based on whether any available price
                return ApiRequestQueue.GetNoPriceError(instrumentData.FirstDate, requestParameters.Date, requestParameters.PriceCalculationType, requestParameters.TargetCurrency);
            }

            return CommonValues.Messages.Errors.Unknown;
        }

        /// <summary>
        /// Shared by TryGetResponse and GetApiError; null Data or null Instruments gives null.
        /// </summary>
        private ApiInstrumentPrices GetInstrumentPricesFromRestResponse(IRestResponse<InstrumentPricesResponseModel> response, DebouncedPriceRequestParameters requestParameters)
        {
            return response.Data?.Instruments?.FirstOrDefault(i => ApiRequestQueue.InstrumentEqualityPredicate(i, requestParameters.Symbol));
        }

        private class BundledPricesRequest : BundledRequest
        {

            public BundledPricesRequest(IEnumerable<DebouncedPriceRequestParameters> parameters)
                : base(CommonValues.Rest.PricesRoute)
            {
                var parametersList = parameters as IList<DebouncedPriceRequestParameters>
                                     ?? parameters.ToList();
                var uniqueSymbolsParameter = parametersList
                                  .Select(p => p.Symbol)
                                  .Distinct()
                                  .ToList();

                this.AddOrUpdateInstrumentSymbolsParameter(uniqueSymbolsParameter);

                // The default date marks an undated entry and is never sent. A bundle with only
                // undated entries adds no dates parameter at all.
                var uniqueDatesParameter = parametersList
                    .Select(p => p.Date)
                    .Where(d => d != default(DateTimeOffset))
                    .Distinct()
                    .ToList(); 

                if (uniqueDatesParameter.Any())
                {
                    this.AddOrUpdateDatesParameter(uniqueDatesParameter);
                }

                // Single throws unless exactly one distinct value is present. BundleRequests
                // groups by these three fields, so each bundle has exactly one of each.
                var uniquePriceCalcParameter = parametersList
                                  .Select(p => p.PriceCalculationType)
                                  .Distinct()
                                  .Single();
                var uniqueTargetCurrencyParameter = parametersList
                                  .Select(p => p.TargetCurrency)
                                  .Distinct()
                                  .Single();
                var uniqueTargetUnitOfMeasureParameter = parametersList
                                  .Select(p => p.TargetUnitOfMeasure)
                                  .Distinct()
                                  .Single();
                var arbitraryMetadata = parametersList.Select(p => p.Metadata).First();
                
                this.AddOrUpdatePriceCalculationTypeParameter(uniquePriceCalcParameter)
                    .AddOrUpdateTargetCurrencyParameter(uniqueTargetCurrencyParameter)
                    .AddOrUpdateTargetUnitOfMeasureParameter(uniqueTargetUnitOfMeasureParameter)
                    .AddOrUpdateOptionalFieldsParameter(OptionalFieldsHelper.PriceOptionalFields)
                    .AddDiagnosticHeaders(arbitraryMetadata, uniqueSymbolsParameter);
            }
        }

        public class DebouncedPriceRequestParameters
        {
            public string Symbol { get; set; }
            public string Metadata { get; set; } // Debug metadata for logging
            public DateTimeOffset Date { get; set; }
            public string PriceCalculationType { get; set; }
            public string TargetCurrency { get; set; }
            public string TargetUnitOfMeasure { get; set; }
        }
    }
}
