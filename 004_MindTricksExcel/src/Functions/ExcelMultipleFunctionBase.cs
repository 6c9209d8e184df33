/*
 * Base for spreadsheet functions whose result is a dictionary fetched asynchronously. InvokeAsync
 * validates the parameters, then either uses a finished task cached under CacheKey or runs
 * RequestDataAsync through AsyncTaskUtil for the calling cell. Both paths end in
 * ProcessResultTask, which turns faults into #N/A, a null response into its error message, and
 * data into the subclass's FillMacro result.
 */
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Security;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.Update;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using PririVo.Tricks.Api.Domain.Instruments;
using ExcelDna.Integration;
using ExcelDna.Registration.Utils;

namespace Mind.Tricks.Excel.Functions
{
    internal abstract class ExcelMultipleFunctionBase<TRequestParameters, T>
        where TRequestParameters : RequestParameters
    {
        protected abstract string FunctionName { get; }

        protected ApiCache ApiCache { get; }

        protected ExcelMultipleFunctionBase(ApiCache apiCache)
        {
            ApiCache = apiCache;
        }

        public object InvokeAsync(ExcelReference caller, TRequestParameters parameters)
        {
            if (!Validate(parameters, out var validationError))
                return validationError;

            // While the Function Wizard is open, an empty string is returned and no request is
            // started.
            if (ExcelDnaUtil.IsInFunctionWizard())
                return string.Empty;

            // Only a completed cached task is used directly; one that is still running falls
            // through to RunTask.
            if (ApiCache.TryGet(
                    parameters.CacheKey,
                    out Task<(IDictionary<string, T> response, object errorMessage)> task)
                && task.IsCompleted)

            {
                return ProcessResultTask(caller, parameters, task);
            }

            var result = AsyncTaskUtil.RunTask(
                GetType().Name,
                parameters.GetCellBoundUniqueKey(caller),
                () => RequestDataAsync(caller, parameters));

            // ExcelDna returns #N/A while an async call is still running, and that value is shown
            // as #GETTING_DATA instead.
            return result as ExcelError? == ExcelError.ExcelErrorNA
                ? ExcelError.ExcelErrorGettingData // #GETTING_DATA
                : result;
        }

        /// <summary>
        /// Checks run in order (deprecated version, then authentication, then data-annotation
        /// attributes), and the first failure's message becomes the cell value.
        /// </summary>
        private bool Validate(TRequestParameters requestParametersToValidate, out string errorMessage)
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

            var context = new ValidationContext(requestParametersToValidate, null, null);
            var results = new List<ValidationResult>();
            // With validateAllProperties set to true every attribute is checked, but only the
            // first result's message is reported.
            var validationResult = Validator.TryValidateObject(requestParametersToValidate, context, results, true);

            errorMessage = !validationResult ? results.First().ErrorMessage : null;
            return validationResult;
        }

        private async Task<object> RequestDataAsync(ExcelReference caller, TRequestParameters parameters)
        {
            var cacheKey = parameters.CacheKey;
            var responseTask = GetData(parameters);
            // The task is cached before it is awaited, so a recalculation during the request finds
            // the entry. InvokeAsync only uses the entry once the task has completed.
            ApiCache.Set(cacheKey, responseTask);

            try
            {
                await responseTask;
                ApiCache.Set(cacheKey, responseTask);
                return ProcessResultTask(caller, parameters, responseTask);
            }
            catch (Exception e)
            {
                // This call reports the Unknown message, but the faulted task stays cached. A
                // later InvokeAsync with the same key finds it completed and faulted, and returns
                // #N/A.
                Logger.Error(e);
                return ProcessResultTask(
                    caller,
                    parameters,
                    Task.FromResult<(IDictionary<string, T>, object)>((null, CommonValues.Messages.Errors.Unknown)));
            }
        }

        private object ProcessResultTask(
            ExcelReference caller,
            TRequestParameters parameters,
            Task<(IDictionary<string, T> response, object errorMessage)> task)
        {
            if (task.IsFaulted || task.IsCanceled)
                return ExcelError.ExcelErrorNA; // #N/A

            // All three callers pass a task that has already finished, so GetResult does not
            // block.
            var (response, errorMessage) = task.GetAwaiter().GetResult();

            // A null response means failure. When a response is present, any error message beside
            // it is ignored.
            if (response == null)
                return errorMessage;

            return FillMacro(caller, parameters, response);
        }

        protected abstract object FillMacro(ExcelReference caller, TRequestParameters parameters, IDictionary<string, T> data);

        protected abstract Task<(IDictionary<string, T> data, object errorMessage)> GetData(TRequestParameters parameters);

        /// <summary>
        /// Symbols match case-insensitively under the invariant culture, so "abc" equals "ABC".
        /// </summary>
        protected bool InstrumentEqualityPredicate(ApiInstrumentBase i, string symbol)
        {
            return i.Symbol.Equals(symbol, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
