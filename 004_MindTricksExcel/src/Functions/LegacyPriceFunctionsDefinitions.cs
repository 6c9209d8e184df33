/*
 * Registers the legacy compatibility worksheet functions with Excel-DNA. The static constructor
 * builds one RestClient from the settings provider's URI and timeout, using a refresh-token
 * authenticator, the system proxy, and a JSON handler with custom converters. One ApiRequestQueue
 * and one ApiCache are shared by all five function objects. Each worksheet method packs its
 * arguments into a parameter object, takes the calling cell from xlfCaller, and hands both to the
 * function's InvokeAsync. InvokeAsync does the validation, caching and cell filling.
 */
using ExcelDna.Integration;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.ViewModels;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Deserializers;
using RestSharp.Serializers.Newtonsoft.Json;
using System;
using System.Net;
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.DataStreaming.Converters;
using Mind.Tricks.Excel.Functions.LegacyPriceFunctions;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Security;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.Functions
{
    public static class LegacyPriceFunctionsDefinitions
    {
        /// <summary>
        /// This one client is reused by every legacy request made through the queue built below.
        /// </summary>
        public static IRestClient Client { get; }
        private static readonly FunctionGetLatestPriceData<LatestPriceDataRequestParameters> _functionGetLatestPriceData;
        private static readonly FunctionGetPriceData _functionGetPriceData;
        private static readonly FunctionGetReferenceData _functionGetReferenceData;
        private static readonly FunctionGetFieldsData _functionGetFieldsData;
        private static readonly FunctionGetPriceDataHistory _functionGetPriceDataHistory;

        /// <summary>
        /// This runs once, before any member is first used. If the settings provider throws here,
        /// every later use of the class fails with a TypeInitializationException.
        /// </summary>
        static LegacyPriceFunctionsDefinitions()
        {
            Client = new RestClient(ApplicationContext.Current.SettingsProvider.MindTricksUri)
            {
                Authenticator = new RefreshTokenAuthenticator(new AuthRequest()),
                Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                Proxy = WebRequest.DefaultWebProxy
            };

            // The two converters let JSON responses deserialize into the reference-data and price
            // domain types.
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new ApiReferenceDataConverter());
            serializer.Converters.Add(new ApiPriceConverter());
            // The handler is registered for the "application/json" content type only.
            Client.AddHandler("application/json", new NewtonsoftJsonSerializer(serializer));

            // The queue and cache are shared by all legacy functions, so entries are told apart
            // only by each parameter type's CacheKey.
            var apiRequestQueue = new ApiRequestQueue(Client);
            var apiCache = new ApiCache();

            // Legacy Price Functions
            _functionGetLatestPriceData = new FunctionGetLatestPriceData<LatestPriceDataRequestParameters>(apiCache, apiRequestQueue);
            _functionGetPriceData = new FunctionGetPriceData(apiCache, apiRequestQueue);
            _functionGetReferenceData = new FunctionGetReferenceData(apiCache, apiRequestQueue);
            // The fields function gets no queue because its data is a fixed list.
            _functionGetFieldsData = new FunctionGetFieldsData(apiCache);
            _functionGetPriceDataHistory = new FunctionGetPriceDataHistory(apiCache, apiRequestQueue);
        }

        [ExcelFunction(Description = @"[Obsolete] Returns the latest price data for the specified Symbol and Field
Note - It is recommended to use GetLatestPrice function to return the latest price data",
            Category = "Melbedor - Compatibility", Name = "GetLatestPriceData")]
        public static object GetLatestPriceData(
            [ExcelArgument(Description = "Melbedor symbol", Name = "Symbol")] string instrumentSymbol,
            [ExcelArgument(Description = "The price field e.g. Low, High. Use the GetInstrumentFields function to return all available fields for the specified symbol.", Name = "Field")] string field)
        {
            // No checks happen here; InvokeAsync applies the parameter class's validation
            // attributes, and the first failure message becomes the cell value.
            var parameters = new LatestPriceDataRequestParameters
            {
                Symbol = instrumentSymbol,
                Field = field
            };

            // The cast assumes the call came from a worksheet cell, since the caller must be a
            // cell reference.
            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetLatestPriceData.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Description = @"[Obsolete] Returns the price data for the specified Symbol, Field and Date
Note - It is recommended to use GetPrice function to return the price data",
            Category = "Melbedor - Compatibility", Name = "GetPriceData")]
        public static object GetPriceData(
            [ExcelArgument(Description = "Melbedor symbol", Name = "Symbol")] string instrumentSymbol,
            [ExcelArgument(Description = "The price field e.g. Low, High. Use the GetInstrumentFields function to return all available fields for the specified symbol.", Name = "Field")] string field,
            [ExcelArgument(Description = "Date for the price", Name = "Date")] DateTime date)
        {
            // Date converts implicitly from DateTime to DateTimeOffset; for an unspecified kind it
            // takes the local offset before the date part is used in the cache key.
            var parameters = new PriceDataRequestParameters
            {
                Symbol = instrumentSymbol,
                Date = date,
                Field = field
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceData.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Description = @"[Obsolete] Returns all Symbols and corresponding reference data that the user is authorised to access
Note - It is recommended to use GetInstruments function to return reference data",
            Category = "Melbedor - Compatibility", Name = "GetReferenceData")]
        public static object GetReferenceData(
            
            [ExcelArgument(Description = "By default symbols are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order", Name = "VerticalHorizontalOrder")] string directionString,
            [ExcelArgument(Description = "If the parameter is filled in, the function filters the “Description” column based on ‘contains’ logic. If the parameter is left blank, the function returns all available symbols and reference data.", Name = "Filter")] string filer = "")
        {
            // DirectionHelper receives Vertical as its default; the filter text is passed through
            // as given, and an empty string is its default.
            var parameters = new ReferenceDataRequestParameters
            {
                Direction = DirectionHelper.GetDirection(directionString, Direction.Vertical),
                Filter = filer
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetReferenceData.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Description = @"[Obsolete] Returns all available fields for a given Symbol
Note - It is recommended to use GetInstrumentFields function to return available fields",
            Category = "Melbedor - Compatibility", Name = "GetFieldsData")]
        public static object GetFieldsData(
            [ExcelArgument(Description = "Melbedor symbol", Name = "Symbol")] string instrumentSymbol,
            [ExcelArgument(Description = "By default fields are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order", Name = "VerticalHorizontalOrder")] string direction)
        {
            // instrumentSymbol is not copied into the parameters, so every symbol yields the same
            // fixed field list. FillMacro toggles Direction before writing headers.
            var parameters = new FieldsDataRequestParameters
            {
                Direction = DirectionHelper.GetDirection(direction, Direction.Vertical)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetFieldsData.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Description = @"[Obsolete] Returns price data history for the selected Symbol
Note - It is recommended to use GetPriceHistory function to return price data history",
            Category = "Melbedor - Compatibility", Name = "GetPriceDataHistory")]
        public static object GetPriceDataHistory(
            [ExcelArgument(Description = "Melbedor symbol", Name = "Symbol")] string instrumentSymbol,
            [ExcelArgument(Description = "By default, the prices are displayed from first available date. To change, input here the start of the historical price period", Name = "StartDate")] DateTime startDate,
            [ExcelArgument(Description = "By default the prices are displayed up to today. To change, input here the end of the historical price period", Name = "EndDate")] DateTime endDate,
            [ExcelArgument(Description = "By default dates are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order", Name = "VerticalHorizontalOrder")] string direction,
            [ExcelArgument(Description = "By default prices are listed in descending chronological order. To change, input D for descending or A for ascending", Name = "AscendingDescending")] string ordering,
            [ExcelArgument(Description = "By default the function displays all available fields. To change, input the required field names. (E.g. Field1 = Low, Field2 = High, Field 3= Currency)", Name = "Field ")] params string[] fields)
        {
            // Order is given Descending as its default. A null or empty fields array leaves the
            // nine default fields in place through the RequestedFields setter.
            var parameters = new PriceDataHistoryRequestParameters
            {
                Symbol = instrumentSymbol,
                StartDate = startDate,
                EndDate = new DateTimeOffset(endDate).IsExcelDateEmpty() ? default(DateTimeOffset) : endDate,
                Direction = DirectionHelper.GetDirection(direction, Direction.Vertical),
                Order = OrderHelper.GetOrder(ordering, Order.Descending),
                RequestedFields = fields
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceDataHistory.InvokeAsync(caller, parameters);
        }
    }
}
