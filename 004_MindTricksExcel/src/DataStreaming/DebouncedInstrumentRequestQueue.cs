/*
 * Fetches instrument details for many symbols in batched calls. The base queue hands pending
 * parameters to BundleRequests and builds one REST request per chunk through CreateRestRequest.
 * For each original parameter it then either pulls the instrument out of the shared response with
 * TryGetResponse or turns that response into an error value with GetApiError. Each chunk holds at
 * most 100 entries, and each request sends its symbols once.
 */
using System.Collections.Generic;
using System.Linq;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.ResponseModels;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using RestSharp;

namespace Mind.Tricks.Excel.DataStreaming
{
    public class DebouncedInstrumentRequestQueue : DebouncedRequestQueue<ApiInstrument, InstrumentDetailsResponseModel, DebouncedInstrumentRequestQueue.DebouncedInstrumentRequestParameters>
    {
        public DebouncedInstrumentRequestQueue(IRestClient client, int threadLimit) : base(client, threadLimit)
        {
        }

        /// <summary>
        /// Splits the pending entries into chunks of 100, so 250 entries give chunks of 100, 100
        /// and 50. Distinct compares the parameter objects by reference, because the type defines
        /// no equality of its own, so equal symbols in separate objects both stay here. The request
        /// constructor removes the repeated symbols.
        /// </summary>
        protected override IEnumerable<IEnumerable<DebouncedInstrumentRequestParameters>> BundleRequests(IEnumerable<DebouncedInstrumentRequestParameters> requestParams)
        {
            var requestParamsList = requestParams.Distinct().ToList();

            for (var i = 0; i < requestParamsList.Count; i += 100)
            {
                yield return requestParamsList.Skip(i).Take(100);
            }
        }

        protected override BundledRequest CreateRestRequest(IEnumerable<DebouncedInstrumentRequestParameters> requestParams) => new BundledInstrumentsRequest(requestParams);

        protected override bool TryGetResponse(IRestResponse<InstrumentDetailsResponseModel> apiResponse, DebouncedInstrumentRequestParameters requestParameters, out ApiInstrument response)
        {
            // Null Data or null Instruments yields null and so false. Otherwise the result is the
            // first instrument that the shared predicate matches to this symbol.
            response = apiResponse.Data?.Instruments?.FirstOrDefault(instrumentData => ApiRequestQueue.InstrumentEqualityPredicate(instrumentData, requestParameters.Symbol));

            return response != null;
        }

        protected override object GetApiError(IRestResponse<InstrumentDetailsResponseModel> apiResponse, DebouncedInstrumentRequestParameters requestParameters)
        {
            // A missing, empty or whitespace-only message falls through to the generic unknown
            // error.
            var apiError = apiResponse.Data?.InvalidInstruments?.FirstOrDefault(i => ApiRequestQueue.ErrorEqualityPredicate(i, requestParameters.Symbol))?.Message;
            
            if (!string.IsNullOrWhiteSpace(apiError))
            {
                return CommonValues.Messages.Errors.Error(apiError);
            }

            return CommonValues.Messages.Errors.Unknown;
        }

        private class BundledInstrumentsRequest : BundledRequest
        {

            public BundledInstrumentsRequest(IEnumerable<DebouncedInstrumentRequestParameters> parameters)
                : base(CommonValues.Rest.AvailableInstrumentsRoute)
            {
                var parametersList = parameters as IList<DebouncedInstrumentRequestParameters>
                                     ?? parameters.ToList();
                var uniqueSymbolsParameter = parametersList
                                  .Select(p => p.Symbol)
                                  .Distinct()
                                  .ToList();
                // First throws on an empty sequence, but chunks from BundleRequests always hold at
                // least one entry. The metadata of one entry stands for the whole bundle in the
                // diagnostic headers.
                var arbitraryMetadata = parametersList.Select(p => p.Metadata).First();

                this
                    .AddOrUpdateOptionalFieldsParameter(OptionalFieldsHelper.InstrumentOptionalFields)
                    .AddOrUpdateInstrumentSymbolsParameter(uniqueSymbolsParameter)
                    .AddDiagnosticHeaders(arbitraryMetadata, uniqueSymbolsParameter);
            }
        }

        public class DebouncedInstrumentRequestParameters
        {
            public string Symbol { get; set; }
            public string Metadata { get; set; } // Debug metadata for logging
        }
    }
}
