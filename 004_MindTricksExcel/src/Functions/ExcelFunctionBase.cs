/*
 * Base for Excel worksheet functions that load data asynchronously and cache it. InvokeAsync
 * rejects a call with a message if the add-in is deprecated, the user is not signed in, or the
 * parameters fail their validation attributes. It returns an empty string inside the Function
 * Wizard. Otherwise it serves a completed task from the shared ApiCache, or starts
 * RequestDataAsync through AsyncTaskUtil. RequestDataAsync calls the subclass's GetData and stores
 * the task under the parameters' CacheKey. ProcessResultTask turns the finished (data, error) pair
 * into either the error value or the output of the subclass's FillMacro.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using ExcelDna.Integration;
using ExcelDna.Registration.Utils;
using PririVo.Tricks.Api.Domain.Instruments;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Security;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.Update;

namespace Mind.Tricks.Excel.Functions
{
    abstract class ExcelFunctionBase<TRequestParameters, T>
        where TRequestParameters : RequestParameters
    {
        protected ApiCache ApiCache { get; }

        protected abstract string FunctionName { get; }

        protected ExcelFunctionBase(ApiCache apiCache)
        {
            ApiCache = apiCache;
        }

        public object InvokeAsync(ExcelReference caller, TRequestParameters parameters)
        {
            if (!Validate(parameters, out var errorMessage))
            {
                return errorMessage;
            }

            if (ExcelDnaUtil.IsInFunctionWizard())
            {
                return string.Empty;
            }

            // Only a completed cached task is reused; a task that is still running under the same
            // key falls through and gets its own RunTask for this cell.
            if (ApiCache.TryGet<T>(parameters.CacheKey, out var taskFromCache) && taskFromCache.IsCompleted)
            {
                return ProcessResultTask(caller, parameters, taskFromCache);
            }

            Task<object> asyncCallee() => RequestDataAsync(caller, parameters);

            // The async key joins the concrete type name with the cell-bound key, so each calling
            // cell of each function has its own pending call.
            var result = AsyncTaskUtil.RunTask(GetType().Name, parameters.GetCellBoundUniqueKey(caller), asyncCallee);
            // RunTask reports a call that is still pending as #N/A, and the cell shows that as
            // #GETTING_DATA instead.
            if (result is ExcelError excelError && excelError == ExcelError.ExcelErrorNA)
            {
                return ExcelError.ExcelErrorGettingData;
            }
            return result;
        }

        protected abstract object FillMacro(ExcelReference caller, TRequestParameters parameters, T data);

        #region protected region

        /// <summary>
        /// Implementations return default data together with an error value to signal failure;
        /// ProcessResultTask then shows the error and skips FillMacro.
        /// </summary>
        protected abstract Task<(T requestedData, object error)> GetData(TRequestParameters parameters);

        /// <summary>
        /// Checks run in a fixed order: deprecation first, then authentication, then the
        /// data-annotation attributes of all properties.
        /// </summary>
        private bool Validate(in TRequestParameters requestParametersToValidate, out string errorMessage)
        {
            if (UpdateAction.IsDeprecated)
            {
                errorMessage = CommonValues.Messages.Errors.DeprecatedVersion;
                return false;
            }

            if (!AuthenticationState.IsAuthenticated)
            {
                errorMessage = CommonValues.Messages.Errors.Unauthorized;
                return false;
            }


            var validationContext = new ValidationContext(requestParametersToValidate, serviceProvider: null, items: null);
            var results = new List<ValidationResult>();

            bool isValid = Validator.TryValidateObject(requestParametersToValidate, validationContext, results, validateAllProperties: true);
            // When several properties fail, only the first result's message reaches the cell.
            errorMessage = isValid ? null : results.First().ErrorMessage;

            return isValid;
        }

        private async Task<object> RequestDataAsync(ExcelReference caller, TRequestParameters parameters)
        {
            string cacheKey = parameters.CacheKey;

            var responseTask = GetData(parameters);

            // The task goes into the cache before it is awaited, so other cells with the same
            // CacheKey can find it; InvokeAsync reuses it only once it has completed.
            ApiCache.Set(cacheKey, responseTask);

            try
            {
                await responseTask;

                ApiCache.Set(cacheKey, responseTask);

                return ProcessResultTask(caller, parameters, responseTask);
            }
            catch (Exception e)
            {
                // Any exception becomes a default-data result carrying the Unknown message, so the
                // cell shows that text instead of a faulted task.
                Logger.Error(e);
                return ProcessResultTask(caller, parameters, Task.FromResult((default(T), (object)CommonValues.Messages.Errors.Unknown)));
            }
        }

        /// <summary>
        /// Compares case-insensitively under the invariant culture, so "abc" matches "ABC"; a null
        /// Symbol on the instrument throws.
        /// </summary>
        protected bool InstrumentEqualityPredicate(ApiInstrumentBase i, string symbol) => i.Symbol.Equals(symbol, StringComparison.InvariantCultureIgnoreCase);

        #endregion

        // This function processes and returns the data in the API request.
        #region processing results region

        // This function processes the result of an asynchronous Web API request.
        // Task<(T, object)> result - the task created by making an API request.
        // The first task result <T> is the requested data and passed to FillMacro (not accessed if null).
        // The second task result <string / ExcelError> is any error message to be displayed.
        private object ProcessResultTask(ExcelReference caller, TRequestParameters parameters, Task<(T data, object error)> task)
        {
            // A faulted or cancelled task is answered with #N/A before GetResult, which would
            // otherwise rethrow its exception here.
            if (task.IsFaulted || task.IsCanceled)
            {
                return ExcelError.ExcelErrorNA;
            }

            // Waits for task result - task is Completed as this method is given a Completed task
            var (data, error) = task.GetAwaiter().GetResult();

            // For a reference-type T this means null, and for the price/instrument tuple it means
            // both parts are null. For example, ((null, null), priceError) returns priceError.
            if (EqualityComparer<T>.Default.Equals(data, default))
            {
                return error;
            }

            return FillMacro(caller, parameters, data);
        }
        #endregion
    }
}
