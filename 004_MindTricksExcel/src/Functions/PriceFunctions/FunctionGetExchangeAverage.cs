/*
 * Fetches one exchange average price for an exchange, code, date and field from a REST endpoint
 * and shows it rounded to a whole number. GetData first checks the field against ValidFields and
 * then sends a GET request that carries the canonical field name. It maps transport and HTTP
 * failures to error messages and hands a 200 body to ParseResponse, which reads the first row.
 * FillMacro then rounds the value it received.
 */
using ExcelDna.Integration;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Models.Requests;
using Newtonsoft.Json.Linq;
using RestSharp;


namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    class ExchangeAverageRequestParameters : RequestParameters
    {
        [NotEmptyValidation(nameof(Exchange))]
        public string Exchange { get; set; }

        [NotEmptyValidation(nameof(Code))]
        public string Code { get; set; }

        [NotEmptyDateValidation, DateInRangeValidation(nameof(Date))]
        public DateTimeOffset Date { get; set; }

        public string Field { get; set; }


        /// <summary>
        /// Date.Date drops the time of day, so two calls on the same calendar date give the same
        /// key. Field goes in as typed, so "askcash" and "askCash" give different keys even though
        /// both resolve to the same field.
        /// </summary>
        public override string CacheKey => base.CacheKey + Exchange + Code + Date.Date + Field;
    }

    class FunctionGetExchangeAverage : ExcelFunctionBase<ExchangeAverageRequestParameters, double?>
    {
        internal const string DefaultField = "askCash";
        private readonly IRestClient _client;


        public FunctionGetExchangeAverage(ApiCache apiCache, IRestClient client) : base(apiCache)
        {
            _client = client;
        }


        protected override string FunctionName => CommonValues.Functions.GetExchangeAverageName;


        protected override object FillMacro(ExcelReference caller, ExchangeAverageRequestParameters parameters, double? data)
        {
            // Rounds to zero decimals, with midpoints going away from zero: 101.5 becomes 102,
            // -2.5 becomes -3 and 101.49 becomes 101.
            return Math.Round(data.Value, 0, MidpointRounding.AwayFromZero);
        }   


        protected override async Task<(double?, object)> GetData(ExchangeAverageRequestParameters parameters)
        {
            // The match ignores case but keeps the casing from ValidFields, so "MIDCASH" is sent
            // as "midCash". A null or unknown field returns the #N/A message, which lists every
            // valid field, before any request is made.
            string fieldValue = ValidFields.FirstOrDefault(f => f.Equals(parameters.Field, StringComparison.OrdinalIgnoreCase));
            if (fieldValue == null)
                return (null, "#N/A Invalid field. Valid fields: " + string.Join(", ", ValidFields));

            var request = new RestRequest(CommonValues.Rest.ExchangeAverageRoute, Method.GET);

            request.AddQueryParameter(CommonValues.Rest.ExchangeParameter, parameters.Exchange);
            request.AddQueryParameter(CommonValues.Rest.CodeParameter, parameters.Code);
            request.AddOrUpdateDateParameter(parameters.Date);
            request.AddQueryParameter(CommonValues.Rest.FieldParameter, fieldValue);
            request.AddHeader("ACCEPT", "application/json");
            request.AddDiagnosticHeaders(FunctionName, null);

            var response = await _client.ExecuteGetTaskAsync(request);

            // Transport failures are checked before the HTTP status. A timeout gets its own
            // message and every other non-completed state gets the generic one.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                return response.ResponseStatus == ResponseStatus.TimedOut
                    ? (null, CommonValues.Messages.Errors.TimeOut)
                    : (null, CommonValues.Messages.Errors.Unknown);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return ParseResponse(response.Content, fieldValue);
                case HttpStatusCode.Unauthorized:
                    return (null, CommonValues.Messages.Errors.Unauthorized);
                case HttpStatusCode.BadRequest:
                // These four statuses report the client's error message, or the status name such
                // as "NotFound" when the client has none.
                case HttpStatusCode.NotFound:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.GatewayTimeout:
                    double? nullValue = null;
                    return (nullValue, CommonValues.Messages.Errors.ServerError(response.ErrorMessage ?? response.StatusCode.ToString()));
                default:
                    return (null, CommonValues.Messages.Errors.Unknown);
            }
        }


        /// <summary>
        /// The accepted values for Field. Their casing here is what the server receives.
        /// </summary>
        internal static readonly string[] ValidFields = new[] { "bidCash", "midCash", "askCash", "bid3M", "mid3M", "ask3M", "bid15M", "mid15M", "ask15M", "bidDec1", "askDec1", "bidDec2", "askDec2", "bidDec3", "askDec3" };


        private static (double?, object) ParseResponse(string content, string field)
        {
            try
            {
                var json = JObject.Parse(content);
                // The body must be an object whose "rows" is a non-empty array, and only the first
                // row is read.
                if (!(json["rows"] is JArray jArray) || jArray.Count == 0)
                    return (null, CommonValues.Messages.Errors.NoData);

                var valueToken = jArray[0]?[field];
                // A missing key and an explicit JSON null both count as no data. Example:
                // {"rows":[{"askCash":101.5}]} with field askCash gives 101.5.
                if (valueToken == null || valueToken.Type == JTokenType.Null)
                    return (null, CommonValues.Messages.Errors.NoData);

                return ((double)valueToken, null);
            }
            catch
            {
                // Invalid JSON, a first row that is not an object, or a value that cannot convert
                // to double all end here with the generic error.
                return (null, CommonValues.Messages.Errors.Unknown);
            }
        }

    }
}
