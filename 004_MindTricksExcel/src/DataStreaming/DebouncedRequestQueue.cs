/*
 * EnqueueRequest puts the parameters and a new completion source into a concurrent queue, nudges
 * the Debouncer and returns the completion's task. When the Debouncer fires, SendPendingAsync
 * drains the queue into a dictionary keyed by parameters. The subclass splits those keys into
 * bundles, and the bundles are sent together, with a semaphore limiting how many calls run at
 * once. SendBundleAsync turns one REST response into a result for each parameter through the
 * abstract hooks, and puts any error in the tuple's second item instead of faulting the task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using static Mind.Tricks.Excel.Telemetry.Logging;

namespace Mind.Tricks.Excel.DataStreaming
{
    /// <summary>
    /// Collects the requests enqueued over a short window, bundles them into as few API calls as
    /// BundleRequests allows, sends at most threadLimit bundles at once and completes each caller's
    /// task with its own part of the bundle's response.
    /// </summary>
    public abstract class DebouncedRequestQueue<TResponse, TApiModel, TParams>
        where TApiModel : class
    {
        /// <summary>
        /// The send waits for 50 ms of quiet after the last enqueue, but no longer than 500 ms
        /// after the first; requests enqueued every 20 ms therefore go out at 500 ms.
        /// </summary>
        private const int DelayMilliseconds = 50;
        private const int DebounceMilliseconds = 500;

        private readonly IRestClient _client;
        private readonly SemaphoreSlim _throttler;
        private readonly Debouncer _debouncer;
        private readonly ConcurrentQueue<(TParams Parameters, TaskCompletionSource<(TResponse, object)> Completion)> _pending = new ConcurrentQueue<(TParams, TaskCompletionSource<(TResponse, object)>)>();

        protected DebouncedRequestQueue(IRestClient client, int threadLimit)
        {
            _client = client;
            _throttler = new SemaphoreSlim(threadLimit);
            // The condition skips a send when an earlier run has already drained the queue.
            _debouncer = new Debouncer(SendPendingAsync, () => !_pending.IsEmpty, DelayMilliseconds, DebounceMilliseconds);
        }

        public Task<(TResponse, object)> EnqueueRequest(TParams requestParameters)
        {
            // Without this, TrySetResult in SendBundleAsync would run the caller's continuations
            // inline, delaying the rest of the bundle.
            var completion = new TaskCompletionSource<(TResponse, object)>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending.Enqueue((requestParameters, completion));
            _debouncer.Debounce();
            return completion.Task;
        }

        /// <summary>
        /// Only parameters that appear in a returned bundle have their task completed.
        /// </summary>
        protected abstract IEnumerable<IEnumerable<TParams>> BundleRequests(IEnumerable<TParams> requestParams);

        protected abstract BundledRequest CreateRestRequest(IEnumerable<TParams> requestParams);

        /// <summary>
        /// When this returns false, the request's result carries GetApiError's object instead.
        /// </summary>
        protected abstract bool TryGetResponse(IRestResponse<TApiModel> apiResponse, TParams requestParameters, out TResponse response);

        protected abstract object GetApiError(IRestResponse<TApiModel> apiResponse, TParams requestParameters);

        private Task SendPendingAsync()
        {
            var completions = new Dictionary<TParams, TaskCompletionSource<(TResponse, object)>>();
            while (_pending.TryDequeue(out var request))
            {
                // Equal parameters collapse into one key, keeping the completion that was enqueued
                // last.
                completions[request.Parameters] = request.Completion;
            }

            return Task.WhenAll(BundleRequests(completions.Keys).Select(bundle => SendBundleAsync(bundle.ToList(), completions)));
        }

        private async Task SendBundleAsync(List<TParams> bundle, Dictionary<TParams, TaskCompletionSource<(TResponse, object)>> completions)
        {
            try
            {
                ProgressMessageController.NotifyQueued();
                // Released in the finally block, so a failing call still frees its slot for the
                // other bundles.
                await _throttler.WaitAsync();
                IRestResponse<TApiModel> response;
                try
                {
                    ProgressMessageController.NotifyAwaiting();
                    response = await _client.ExecuteAsync<TApiModel>(CreateRestRequest(bundle));
                }
                finally
                {
                    ProgressMessageController.NotifyReceived();
                    _throttler.Release();
                    ProgressMessageController.NotifyDequeued();
                }

                foreach (var requestParameters in bundle)
                {
                    // This checks the whole response, so a fault gives the same error to every
                    // parameter in the bundle.
                    if (ApiRequestQueue.IsFaultedResponse(response, out var error))
                    {
                        completions[requestParameters].TrySetResult((default, error));
                    }
                    else if (TryGetResponse(response, requestParameters, out var requestResponse))
                    {
                        completions[requestParameters].TrySetResult((requestResponse, null));
                    }
                    else
                    {
                        completions[requestParameters].TrySetResult((default, GetApiError(response, requestParameters)));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Any exception, including one from the abstract hooks, gives the Unknown error to
                // every parameter of the bundle; TrySetResult leaves results that were already set
                // unchanged.
                bundle.ForEach(requestParameters => completions[requestParameters].TrySetResult((default, CommonValues.Messages.Errors.Unknown)));
            }
        }
    }
}
