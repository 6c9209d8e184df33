/*
 * A singleton worksheet entry point that sends index calculations to the analytics API. Execute
 * checks deprecation and authentication, logging the token file state. It returns empty in the
 * Function Wizard and requires a configured request queue. It then looks up the calculation type
 * in a fixed table of names and argument counts and turns the arguments into strings. The request
 * is sent through ApiRequestQueue, and Execute blocks until it completes. A response that parses
 * as a number is returned as a double; any other response is returned as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Security;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.Update;

namespace Mind.Tricks.Excel.Functions
{
    public class FunctionGetIndexCalculation
    {
        /// <summary>
        /// The instance is built during type initialization. If AnalyticsClient is null at that
        /// moment, _queue stays null for the life of the process and every call gets the "not
        /// configured" message.
        /// </summary>
        public static FunctionGetIndexCalculation Instance { get; } = new FunctionGetIndexCalculation();

        /// <summary>
        /// Names are matched case-insensitively. The count must equal the number of non-blank
        /// arguments; for example, GetForgedSteelLabour needs exactly 4 and GetForgedSteelSGA none.
        /// </summary>
        private static readonly IReadOnlyList<(string FunctionName, int ParamCount)> _metadata = new List<(string, int)>
        {
            ("GetForgedSteelFinalShippingCost", 6),
            ("GetForgedSteelAsCast", 13),
            ("GetForgedSteelLabour", 4),
            ("GetForgedSteelSGA", 0),
            ("GetForgedSteelEnergy", 0),
            ("GetForgedSteelInterestExpense", 0),
            ("GetForgedSteelInventoryHandling", 1),
        };

        private readonly ApiRequestQueue _queue;

        private FunctionGetIndexCalculation()
        {
            if (PriceFunctionsDefinitions.AnalyticsClient != null)
            {
                _queue = new ApiRequestQueue(PriceFunctionsDefinitions.AnalyticsClient);
            }
        }

        public object Execute(object calculationTypeOrName, object[] parameters)
        {
            if (UpdateAction.IsDeprecated)
            {
                return CommonValues.Messages.Errors.DeprecatedVersion;
            }

            string tokenPath = AuthenticationState.TokenStoreFile;
            bool fileExists = File.Exists(tokenPath);
            bool isAuthenticated = AuthenticationState.IsAuthenticated;
            Logger.Info($"Authentication check - Token path: {tokenPath}, File exists: {fileExists}, IsAuthenticated: {isAuthenticated}");

            if (!isAuthenticated)
            {
                return CommonValues.Messages.Errors.Unauthorized;
            }

            if (ExcelDnaUtil.IsInFunctionWizard())
            {
                return string.Empty;
            }

            if (_queue == null)
            {
                return "Analytics API not configured. Please contact your administrator.";
            }

            string calculationType = calculationTypeOrName?.ToString();
            if (string.IsNullOrWhiteSpace(calculationType))
            {
                return "CalculationType is required.";
            }

            var found = _metadata.FirstOrDefault(m => m.FunctionName.Equals(calculationType, StringComparison.OrdinalIgnoreCase));
            // FirstOrDefault on a value tuple yields (null, 0) when nothing matches, so a blank
            // name marks an unknown type.
            if (string.IsNullOrWhiteSpace(found.FunctionName))
            {
                var allowed = string.Join(", ", _metadata.Select(m => m.FunctionName));
                return $"Invalid CalculationType. Allowed: {allowed}";
            }

            // Missing and empty cells and blank strings are dropped, not kept in position, so
            // later arguments shift left. Doubles use the invariant culture, so 1.5 becomes "1.5"
            // on any locale.
            var parameterStrings = parameters
                .Where(p => !(p is ExcelMissing) && !(p is ExcelEmpty))
                .Select(p => p is double d ? d.ToString(CultureInfo.InvariantCulture) : p?.ToString() ?? string.Empty)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToList();

            if (parameterStrings.Count != found.ParamCount)
            {
                return $"Incorrect number of parameters for {found.FunctionName}. Expected {found.ParamCount}, got {parameterStrings.Count}.";
            }

            // This waits synchronously on the calculation thread. It sends the type as the user
            // typed it, not the table's canonical spelling.
            var (resultString, resultError) = _queue.AddIndexCalculationRequest("FunctionGetIndexCalculation", calculationType, parameterStrings).GetAwaiter().GetResult();

            if (resultError != null)
            {
                return resultError;
            }

            // Try to convert to number if possible, otherwise return as string
            if (double.TryParse(resultString, NumberStyles.Any, CultureInfo.InvariantCulture, out double numericResult))
            {
                return numericResult;
            }

            return resultString;
        }

    }
}
