/*
 * Sends REST POST calls for prices, price history, reference data, instrument lists and index
 * calculations, and turns each reply into a tuple of result values plus an error object.
 * Single-price and single-instrument lookups are handed to the two debounced queues. Every other
 * request is built with GetRequest or by hand and then passes through Enqueue or EnqueueRaw. Those
 * two methods share one semaphore that caps how many calls run at once, and they report each stage
 * to ProgressMessageController. Failed transport or HTTP status is mapped to a message by
 * IsFaultedResponse and IsSuccessfulStatusCode. Price history replies are also checked for a
 * missing symbol and for empty data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using PririVo.Tricks.Api.Domain.Instruments;
using RestSharp;
using PririVo.Tricks.Api.Domain.Prices;
using PririVo.Tricks.Api.Domain.ResponseModels;
using PririVo.Tricks.Api.Domain.ResponseModels.Errors;
using PririVo.Tricks.Data.Domain.Models.References;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.DataStreaming
{
    public class ApiRequestQueue
    {
        /// <summary>
        /// Shared by every non-debounced request. The debounced queues get the same client but do
        /// their own throttling.
        /// </summary>
        private readonly IRestClient _client;
        /// <summary>
        /// Bounds the number of concurrent calls made through Enqueue and EnqueueRaw. A caller that
        /// finds no free slot waits asynchronously rather than failing.
        /// </summary>
        private readonly SemaphoreSlim _throttler;
        private readonly DebouncedInstrumentRequestQueue _debouncedInstrumentRequestQueue;
        private readonly DebouncedPriceRequestQueue _debouncedPriceRequestQueue;

        /// <summary>
        /// Reads both concurrency limits from the current application settings, so
        /// ApplicationContext.Current must be set up before this constructor runs.
        /// </summary>
        public ApiRequestQueue(IRestClient client)
        {
            _client = client;
            _throttler = new SemaphoreSlim(ApplicationContext.Current.SettingsProvider.ApiRequestLimit);
            _debouncedInstrumentRequestQueue = new DebouncedInstrumentRequestQueue(client, ApplicationContext.Current.SettingsProvider.ApiRequestLimitDebounced);
            _debouncedPriceRequestQueue = new DebouncedPriceRequestQueue(client, ApplicationContext.Current.SettingsProvider.ApiRequestLimitDebounced);
        }

        /// <summary>
        /// Accepts ready-made debounced queues and fixes the direct-request limit at three
        /// concurrent calls instead of reading it from settings.
        /// </summary>
        public ApiRequestQueue(
            IRestClient client,
            DebouncedInstrumentRequestQueue debouncedInstrumentRequestQueue,
            DebouncedPriceRequestQueue debouncedPriceRequestQueue)
        {
            _client = client;
            _throttler = new SemaphoreSlim(3);
            _debouncedInstrumentRequestQueue = debouncedInstrumentRequestQueue;
            _debouncedPriceRequestQueue = debouncedPriceRequestQueue;
        }

        /// <summary>
        /// Does not build a request here; the parameters are passed to the debounced price queue,
        /// and its task is returned unchanged.
        /// </summary>
        public Task<(IApiPrice Price, object Error)> AddPriceRequest(
            string symbol,
            string metadata,
            DateTimeOffset date,
            string priceCalculationType = null,
            string targetCurrency = null,
            string targetUnitOfMeasure = null)
        {
            return _debouncedPriceRequestQueue.EnqueueRequest(new DebouncedPriceRequestQueue.DebouncedPriceRequestParameters
            {
                Symbol = symbol,
                Metadata = metadata,
                Date = date,
                PriceCalculationType = priceCalculationType,
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure
            });
        }

        /// <summary>
        /// Sends only the reference type parameter, with no diagnostic headers. On success it
        /// returns the response body as it was deserialized.
        /// </summary>
        public async Task<(ReferencesResponseModel References, object Error)> AddReferenceDataRequest(
            ReferenceDataType referenceDataType )
        {
            var request = GetRequest(CommonValues.Rest.ReferencesRoute).AddOrUpdateTypesParameter(referenceDataType);

            var response = await Enqueue<ReferencesResponseModel>(request);

            if (IsFaultedResponse(response, out var error))
            {
                return (null, error);
            }

            return (response.Data, null);
        }

        /// <summary>
        /// Asks for one symbol over a date range. The reply is treated as a success only when that
        /// symbol appears in Instruments and PricesExistForRequestedPeriod accepts its data. The
        /// price list and calendar are both null whenever the error is set.
        /// </summary>
        public async Task<(List<IApiPrice> Prices, RolloverCalendar Calendar, object Error)> AddPriceHistoryRequestAsync(
            string metadata,
            string symbol,
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            FillSetting fillSetting = FillSetting.ValueOnly,
            string priceCalculationType = null,
            string targetCurrency = null,
            string targetUnitOfMeasure = null )
        {
            var request = GetRequest(CommonValues.Rest.HistoricalPriceByDateRoute)
                .AddOrUpdateInstrumentSymbolsParameter(symbol)
                .AddOrUpdateStartDateParameter(startDate)
                .AddOrUpdateFillSettingsParameter(fillSetting)
                .AddOrUpdateOptionalFieldsParameter(OptionalFieldsHelper.PriceOptionalFields)
                .AddOrUpdateTargetCurrencyParameter(targetCurrency)
                .AddOrUpdateTargetUnitOfMeasureParameter(targetUnitOfMeasure)
                .AddOrUpdatePriceCalculationTypeParameter(priceCalculationType)
                .AddOrUpdateEndDateParameter(endDate)
                .AddDiagnosticHeaders(metadata, new[] { symbol });

            var response = await Enqueue<InstrumentPricesResponseModel>(request);

            if (IsFaultedResponse(response, out var error))
            {
                return (null, null, error);
            }

            // The symbol match ignores case, so a request for "abc" finds an instrument returned
            // as "ABC". When nothing matches, the symbol's entry in InvalidInstruments supplies
            // the error.
            var instrumentPrices = response.Data.Instruments?.FirstOrDefault(i => InstrumentEqualityPredicate(i, symbol));

            if (instrumentPrices != null)
            {
                // A null Prices collection becomes an empty list, so the check below can treat it
                // the same as an empty reply.
                var prices = instrumentPrices.Prices?.ToList() ?? new List<IApiPrice>();
                var calendar = response.Data.Calendar;

                if (PricesExistForRequestedPeriod(endDate, targetCurrency, prices, instrumentPrices))
                {
                    return (prices, calendar, null);
                }

                // The requested end date is the date compared with FirstDate to choose the
                // message.
                var noPricesError = GetNoPriceError(instrumentPrices.FirstDate, endDate, priceCalculationType, targetCurrency);
                return (null, null, noPricesError);
            }

            return (null, null, GetError(response.Data.InvalidInstruments, symbol));
        }

        /// <summary>
        /// Same flow as AddPriceHistoryRequestAsync, plus forecast type, preliminary and
        /// returned-field parameters. It also returns the forecast prices attached to the matched
        /// instrument.
        /// </summary>
        public async Task<(List<IApiPrice> Prices, List<IApiForecastPrice> ForecastPrices, RolloverCalendar Calendar, object Error)> AddPriceHistoryWithForecastRequestAsync(
            string metadata,
            string symbol,
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            string[] requestedFields,
            FillSetting fillSetting = FillSetting.ValueOnly,
            string priceCalculationType = null,
            string targetCurrency = null,
            string targetUnitOfMeasure = null,
            string forecastType = null,
            bool hidePreliminary = false,
            string fieldReturned = null)
        {           
            var request = GetRequest(CommonValues.Rest.HistoricalPriceByDateRoute)
                .AddOrUpdateInstrumentSymbolsParameter(symbol)
                .AddOrUpdateStartDateParameter(startDate)
                .AddOrUpdateFillSettingsParameter(fillSetting)
                .AddOrUpdateOptionalFieldsParameter(OptionalFieldsHelper.PriceOptionalFields)
                .AddOrUpdateTargetCurrencyParameter(targetCurrency)
                .AddOrUpdateTargetUnitOfMeasureParameter(targetUnitOfMeasure)
                .AddOrUpdatePriceCalculationTypeParameter(priceCalculationType)
                .AddOrUpdateEndDateParameter(endDate)
                .AddOrUpdateForecastTypeParameter(forecastType)
                .AddOrUpdateHidePreliminaryParameter(hidePreliminary)
                .AddOrUpdateFieldReturnedParameter(fieldReturned)
                .AddDiagnosticHeaders(metadata, new[] { symbol });

            var response = await Enqueue<InstrumentPricesResponseModel>(request);

            if (IsFaultedResponse(response, out var error))
            {
                return (null, null, null, error);
            }

            var instrumentPrices = response.Data.Instruments?.FirstOrDefault(i => InstrumentEqualityPredicate(i, symbol));

            if (instrumentPrices != null)
            {
                var prices = instrumentPrices.Prices?.ToList() ?? new List<IApiPrice>();
                var calendar = response.Data.Calendar;

                // For quarterly, yearly or monthly averages where requestedFields has no date
                // field, every requested date, assessment date and calendar date is passed through
                // TruncateToMonthEnd. Other calculation types, or a request that includes a date
                // field, leave the dates as the API sent them.
                if (!ExcelFillHelper.HasDate(requestedFields) && (
                            priceCalculationType == CommonValues.PriceCalculationTypeQuarterlyAverage ||
                            priceCalculationType == CommonValues.PriceCalculationTypeYearlyAverage ||
                            priceCalculationType == CommonValues.PriceCalculationTypeMonthlyAverage
                    ))
                {
                    // The price objects are changed in place, so the list handed back holds the
                    // adjusted dates.
                    prices.ForEach(x => x.RequestedDate = x.RequestedDate.TruncateToMonthEnd());
                    prices.ForEach(x => x.AssessmentDate = x.AssessmentDate.TruncateToMonthEnd());

                    // Replaces the calendar's Dates with a lazily evaluated projection. It runs
                    // each time Dates is enumerated, not once here.
                    calendar.Dates = calendar.Dates.Select(x => x.Date.TruncateToMonthEnd());
                }

                if (PricesExistForRequestedPeriod(endDate, targetCurrency, prices, instrumentPrices))
                {
                    // A missing Forecast or ForecastPrices gives an empty list, so the caller
                    // never gets a null forecast list with a null error.
                    var forecastPrices = instrumentPrices?.Forecast?.ForecastPrices?.ToList() ?? new List<IApiForecastPrice>();

                    return (prices, forecastPrices, calendar, null);
                }

                var noPricesError = GetNoPriceError(instrumentPrices.FirstDate, endDate, priceCalculationType, targetCurrency);
                return (null, null, null, noPricesError);
            }

            return (null, null, null, GetError(response.Data.InvalidInstruments, symbol));
        }

        /// <summary>
        /// Returns true for any non-empty price list. An empty list still counts as valid data when
        /// no currency conversion was asked for and the instrument reports both a first and a last
        /// date. If an end date was given, it must also fall after the first date. Example: no
        /// target currency, FirstDate day 5, LastDate day 20, end date day 10 gives true and an
        /// empty list. The same request with a target currency gives false.
        /// </summary>
        private static bool PricesExistForRequestedPeriod(
            DateTimeOffset endDate,
            string targetCurrency,
            List<IApiPrice> prices,
            ApiInstrumentPrices instrumentPrices)
        {
            // Any returned price wins, whatever the dates or currency.
            if (prices.Any())
            {
                return true;
            }

            // A default (unset) end date skips the date comparison altogether.
            return string.IsNullOrEmpty(targetCurrency) && instrumentPrices.FirstDate != null && instrumentPrices.LastDate != null &&
                   (endDate != default(DateTimeOffset) ?
                       endDate > instrumentPrices.FirstDate :
                       true);
        }

        /// <summary>
        /// Like AddPriceRequest, this only forwards to the debounced instrument queue.
        /// </summary>
        public Task<(ApiInstrument Instrument, object Error)> AddInstrumentRequest(
            string parametersSymbol, string metadata)
        {
            return _debouncedInstrumentRequestQueue.EnqueueRequest(new DebouncedInstrumentRequestQueue.DebouncedInstrumentRequestParameters
            {
                Symbol = parametersSymbol,
                Metadata = metadata
            });
        }

        /// <summary>
        /// Returns every available instrument with its optional fields. A successful reply with no
        /// Data or no Instruments yields a null list and a null error together.
        /// </summary>
        public async Task<(List<ApiInstrument> Instruments, object Error)> AddInstrumentsRequest(string metadata)
        {
            var request = GetRequest(CommonValues.Rest.AvailableInstrumentsRoute)
                .AddOrUpdateOptionalFieldsParameter(OptionalFieldsHelper.InstrumentOptionalFields)
                .AddDiagnosticHeaders(metadata);

            var response = await Enqueue<InstrumentDetailsResponseModel>(request);

            if (IsFaultedResponse(response, out var statusCodeError))
            {
                return (null, statusCodeError);
            }

            return (response.Data?.Instruments?.ToList(), null);
        }

        /// <summary>
        /// Returns true when the call failed and sets error to the message to show. Only a
        /// completed transport is passed on for status-code checks. A timeout and every other
        /// transport state (for example an aborted request) become fixed messages.
        /// </summary>
        internal static bool IsFaultedResponse<T>(IRestResponse<T> response, out object error)
        {
            switch (response.ResponseStatus)
            {
                case ResponseStatus.Completed:
                    return IsSuccessfulStatusCode(out error, response);
                case ResponseStatus.TimedOut:
                    error = CommonValues.Messages.Errors.TimeOut;
                    return true;
                default:
                    error = CommonValues.Messages.Errors.Unknown;
                    return true;
            }
        }

        /// <summary>
        /// Picks a message for a reply with no usable prices. Example: first assessment on day 5
        /// and requested date day 3 with no calculation type gives NoPricesBeforeDate(day 5). With
        /// a calculation type it gives the calculation-type variant. If the requested date is on or
        /// after the first date and a target currency was set, it reports a missing conversion rate
        /// for the requested date. With no first date, a calculation type gives
        /// NoPricesForCalculationType. Anything else falls back to Unknown.
        /// </summary>
        internal static string GetNoPriceError(DateTimeOffset? firstAssessmentDate, DateTimeOffset requestedDate,
            string priceCalculationType, string targetCurrency)
        {
            if (firstAssessmentDate.HasValue)
            {
                if (requestedDate < firstAssessmentDate.Value)
                {
                    if (string.IsNullOrWhiteSpace(priceCalculationType))
                    {
                        return CommonValues.Messages.Errors.NoPricesBeforeDate(firstAssessmentDate.Value);
                    }

                    return CommonValues.Messages.Errors.NoPricesBeforeDateForCalculationType(priceCalculationType,
                        firstAssessmentDate.Value);
                }

                if (!string.IsNullOrWhiteSpace(targetCurrency))
                {
                    return CommonValues.Messages.Errors.NoConversionRateForDate(targetCurrency, requestedDate);
                }
            }
            else if (!string.IsNullOrWhiteSpace(priceCalculationType))
            {
                return CommonValues.Messages.Errors.NoPricesForCalculationType(priceCalculationType);
            }

            return CommonValues.Messages.Errors.Unknown;
        }

        /// <summary>
        /// Case-insensitive invariant comparison, used to find the validation error for the
        /// requested symbol.
        /// </summary>
        internal static bool ErrorEqualityPredicate(
            InstrumentValidationError instrumentError, string symbol)
        {
            return instrumentError.Symbol.Equals(symbol,
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Same comparison, applied to instruments in a price reply.
        /// </summary>
        internal static bool InstrumentEqualityPredicate(ApiInstrumentBase instrumentData, string symbol)
        {
            return instrumentData.Symbol.Equals(symbol, StringComparison.InvariantCultureIgnoreCase);
        }


        /// <summary>
        /// Every request built here is a POST that asks for JSON. It reads the same settings
        /// timeout for both the overall and the read/write timeout, each time a request is built.
        /// </summary>
        private IRestRequest GetRequest(string route)
        {
            return new RestRequest(route, Method.POST)
            {
                Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                ReadWriteTimeout = ApplicationContext.Current.SettingsProvider.RequestTimeout
            }.AddHeader("ACCEPT", "application/json");
        }

        /// <summary>
        /// Uses only the first validation error whose symbol matches. A blank message, a null list
        /// or no match all give the generic Unknown error.
        /// </summary>
        private static object GetError(IEnumerable<InstrumentValidationError> dataErrors, string symbol = null)
        {
            var dataErrorMessage = dataErrors?.FirstOrDefault(e => ErrorEqualityPredicate(e, symbol))?.Message;

            if (!string.IsNullOrWhiteSpace(dataErrorMessage))
            {
                return CommonValues.Messages.Errors.Error(dataErrorMessage);
            }

            return CommonValues.Messages.Errors.Unknown;
        }

        /// <summary>
        /// The notification order tracks a request's life. Queued is sent before waiting for a
        /// slot, and Awaiting once a slot is held. Received and the slot release happen in the
        /// inner finally, so a slot is released only after it was acquired, even when the call
        /// throws. Dequeued runs last in the outer finally on every path.
        /// </summary>
        private async Task<IRestResponse<T>> Enqueue<T>(IRestRequest request)
            where T : class
        {
            try
            {
                ProgressMessageController.NotifyQueued();

                await _throttler.WaitAsync();

                try
                {
                    ProgressMessageController.NotifyAwaiting();

                    return await _client.ExecutePostTaskAsync<T>(request);
                }
                finally
                {
                    ProgressMessageController.NotifyReceived();

                    _throttler.Release();
                }
            }
            finally
            {
                ProgressMessageController.NotifyDequeued();
            }
        }

        /// <summary>
        /// Same throttling and notifications as Enqueue, but the reply is returned untyped so the
        /// caller can read Content as plain text.
        /// </summary>
        private async Task<IRestResponse> EnqueueRaw(IRestRequest request)
        {
            try
            {
                ProgressMessageController.NotifyQueued();

                await _throttler.WaitAsync();

                try
                {
                    ProgressMessageController.NotifyAwaiting();

                    return await _client.ExecutePostTaskAsync(request);
                }
                finally
                {
                    ProgressMessageController.NotifyReceived();

                    _throttler.Release();
                }
            }
            finally
            {
                ProgressMessageController.NotifyDequeued();
            }
        }

        /// <summary>
        /// Sends the parameter list as a JSON body to the IndexCalculation resource, with the
        /// calculation type as a query parameter. The raw text of a successful reply is returned.
        /// Unlike the other routes, the request is not built by GetRequest, so it carries none of
        /// the settings timeouts.
        /// </summary>
        public async Task<(string Result, object Error)> AddIndexCalculationRequest(
            string metadata,
            string calculationType,
            IReadOnlyList<string> parameters)
        {
            var request = new RestRequest("IndexCalculation", Method.POST)
                .AddQueryParameter("calculation", calculationType)
                .AddHeader("accept", "text/plain")
                .AddJsonBody(parameters)
                .AddHeader("Content-Type", "application/json")
                .AddDiagnosticHeaders(metadata);

            // Manually authenticate the request to ensure Authorization header is applied
            if (_client?.Authenticator != null)
            {
                // A failed authentication is only logged. The request still goes out without the
                // header, and the server's reply decides the outcome.
                try
                {
                    _client.Authenticator.Authenticate(_client, request);
                    Logger.Info("Manual authentication completed successfully");
                }
                catch (Exception authEx)
                {
                    Logger.Error($"Manual authentication failed: {authEx.Message}");
                }
            }

            // Construct the full URL for logging
            var baseUrl = _client?.BaseUrl?.ToString()?.TrimEnd('/') ?? "";
            // Both sides are trimmed so exactly one slash joins base URL and resource. If there is
            // no client or base URL, the logged URL starts with "/".
            var resource = request.Resource?.TrimStart('/') ?? "";
            var fullUrl = $"{baseUrl}/{resource}?calculation={calculationType}";
            
            // Serialize parameters to JSON for logging
            var parametersJson = JsonConvert.SerializeObject(parameters);
            
            // Get client information for logging
            var clientInfo = $"Client: {_client?.GetType().Name}, BaseUrl: {_client?.BaseUrl}, HasAuthenticator: {_client?.Authenticator != null}";
            if (_client?.Authenticator != null)
            {
                clientInfo += $", AuthenticatorType: {_client.Authenticator.GetType().Name}";
            }
            
            // Check Authorization header - critical for troubleshooting authentication issues
            var baseUrlStr = _client?.BaseUrl?.ToString() ?? "";
            // Detailed header logging applies only when the base URL contains one of these three
            // markers. Any other host logs only whether the header is present.
            bool isDevEnv = baseUrlStr.Contains("dev-api") || baseUrlStr.Contains("uat-api") || baseUrlStr.Contains("qat-api");
            
            // Reports only true or false for the header, never its value.
            var authHeader = $"Header Present: {request.Parameters.Any(p => p.Name == "Authorization" && p.Type == ParameterType.HttpHeader)}";
            
            // For dev, uat and qat environments, log more details about the header value
            if (isDevEnv)
            {
                try
                {
                    // The value is masked before it is logged. Only the text before the first
                    // space and the total length are kept. Example: "Bearer abc" becomes "Bearer
                    // *** (length 10)". A value with no space, or one that starts with a space,
                    // logs only its length.
                    var authParam = request.Parameters.FirstOrDefault(p => p.Name == "Authorization" && p.Type == ParameterType.HttpHeader);
                    if (authParam != null)
                    {
                        var value = authParam.Value?.ToString() ?? "null";
                        var separatorIndex = value.IndexOf(' ');
                        authHeader = separatorIndex > 0 ?
                            $"{value.Substring(0, separatorIndex)} *** (length {value.Length})" : $"*** (length {value.Length})";
                    }
                }
                catch (Exception authEx)
                {
                    authHeader = $"Error getting auth header: {authEx.Message}";
                }
            }
            
            // Log the complete request details including all headers
            var headerInfo = "Headers: accept: text/plain, Content-Type: application/json-patch+json";
            // Logs URL, client details, header summary and the full serialized body in one entry
            // before the request is queued.
            Logger.Info($"Analytics API Request: {fullUrl}\n" +
                       $"Client Info: {clientInfo}\n" +
                       $"{headerInfo}\n" +
                       $"Authorization: {authHeader}\n" +
                       $"Body: {parametersJson}");

            // This passes through the same shared throttle as the typed requests.
            var response = await EnqueueRaw(request);

            // Log the response details
            Logger.Info($"Analytics API Response: Status={response.StatusCode}, ResponseStatus={response.ResponseStatus}, " +
                       $"Content={response.Content}, ErrorMessage={response.ErrorMessage}");

            // Any transport state other than Completed, timeouts included, maps to Unknown here,
            // unlike IsFaultedResponse, which has a separate timeout message.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                return (null, CommonValues.Messages.Errors.Unknown);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return (response.Content, null);
                case HttpStatusCode.BadRequest:
                    // For this route a bad request reports the response body text, while the
                    // server-error cases below report the client's ErrorMessage.
                    return (null, CommonValues.Messages.Errors.ServerError(response.Content));
                case HttpStatusCode.Unauthorized:
                    return (null, CommonValues.Messages.Errors.Unauthorized);
                case HttpStatusCode.NotFound:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.GatewayTimeout:
                    return (null, CommonValues.Messages.Errors.ServerError(response.ErrorMessage));
                default:
                    return (null, CommonValues.Messages.Errors.Unknown);
            }
        }

        /// <summary>
        /// The return value means "is an error", so OK returns false with a null error and every
        /// other status returns true.
        /// </summary>
        private static bool IsSuccessfulStatusCode<T>(out object statusCodeError, IRestResponse<T> response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    statusCodeError = null;
                    return false;
                case HttpStatusCode.BadRequest:
                    // Data has the requested type T, so unless T is InvalidParametersResponseModel
                    // the cast gives null. The message then falls back to the BadRequest status
                    // name.
                    statusCodeError = GetErrorFromInvalidParameters(response.Data as InvalidParametersResponseModel);
                    return true;
                case HttpStatusCode.Unauthorized:
                    statusCodeError = CommonValues.Messages.Errors.Unauthorized;
                    return true;
                case HttpStatusCode.NotFound:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.GatewayTimeout:
                    statusCodeError = CommonValues.Messages.Errors.ServerError(response.ErrorMessage);
                    return true;
                default:
                    statusCodeError = CommonValues.Messages.Errors.Unknown;
                    return true;
            }
        }

        /// <summary>
        /// Looks only at the first invalid parameter. If it is the price calculation type
        /// parameter, the dedicated message is used. Otherwise its message is wrapped as a server
        /// error, or the text "BadRequest" when there is no parameter or message.
        /// </summary>
        internal static string GetErrorFromInvalidParameters(InvalidParametersResponseModel invalidParametersModel)
        {
            string message;
            var paramInfo = invalidParametersModel?.InvalidParameters?.FirstOrDefault();
            if (paramInfo?.Parameter == CommonValues.Rest.PriceCalculationTypeParameter)
            {
                message = CommonValues.Messages.Errors.NoPriceCalculationType;
            }
            else
            {
                var errorMessage = paramInfo?.Message ?? HttpStatusCode.BadRequest.ToString();
                message = CommonValues.Messages.Errors.ServerError(errorMessage);
            }

            return message;
        }
    }
}
