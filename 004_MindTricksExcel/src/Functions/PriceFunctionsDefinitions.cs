using System;
using System.Linq;
using System.Net;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.DataStreaming.Converters;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Functions.PriceFunctions;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Update;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.Newtonsoft.Json;

namespace Mind.Tricks.Excel.Functions
{
    public static class PriceFunctionsDefinitions
    {
        public static IRestClient Client { get; }
        public static IRestClient AnalyticsClient { get; }
        public static IRestClient MarketDataClient { get; }

        private static readonly FunctionGetPriceCalculationTypes _functionGetPriceCalculationTypes;
        private static readonly FunctionGetInstruments _functionGetInstruments;
        private static readonly FunctionGetInstrumentFields _functionGetInstrumentFields;
        private static readonly FunctionGetLatestPrice<LatestPriceRequestParameters> _functionGetLatestPrice;
        private static readonly FunctionGetPrice _functionGetPrice;
        private static readonly FunctionGetPriceHistory _functionGetPriceHistory;
        private static readonly FunctionGetPriceHistoryWithForecast _functionGetPriceHistoryWithForecast;
        private static readonly FunctionGetPriceHistoryNonPreliminary _functionGetPriceHistoryNonPreliminary;
        private static readonly FunctionGetAvailableCurrencyConversions _functionGetAvailableCurrencyConversions;
        private static readonly FunctionGetAvailableUnitofMeasureConversions _functionGetAvailableUnitofMeasureConversions;
        private static readonly FunctionGetExchangeAverage _functionGetExchangeAverage;

        /// <summary>
        /// The static constructor runs once, before the first worksheet function in this class is
        /// called. Client is created outside any try block, so if it fails here, every function in
        /// the class fails with a TypeInitializationException. The two optional clients are wrapped
        /// so that a bad setting for either one only disables that client.
        /// </summary>
        static PriceFunctionsDefinitions()
        {
            Client = new RestClient(ApplicationContext.Current.SettingsProvider.MindTricksUri)
            {
                Authenticator = new RefreshTokenAuthenticator(new AuthRequest()),
                Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                Proxy = WebRequest.DefaultWebProxy
            };

            // Initialise AnalyticsClient
            try
            {
                var analyticsUri = ApplicationContext.Current.SettingsProvider.AnalyticsUri;
                if (!string.IsNullOrEmpty(analyticsUri))
                {
                    AnalyticsClient = new RestClient(analyticsUri)
                    {
                        Authenticator = new RefreshTokenAuthenticator(new AuthRequest()),
                        Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                        Proxy = WebRequest.DefaultWebProxy
                    };
                }
                else
                {
                    AnalyticsClient = null;
                }
            }
            catch
            {
                AnalyticsClient = null;
            }

            // One serializer with the custom converters is shared by every client that is given a
            // handler. It must be registered after the clients exist, and a client created later
            // in this constructor does not get it.
            var _jsonSerializer = new JsonSerializer();
            _jsonSerializer.Converters.Add(new ApiReferenceDataConverter());
            _jsonSerializer.Converters.Add(new ApiPriceConverter());
            _jsonSerializer.Converters.Add(new ApiForecastPriceConverter());

            // This replaces the default JSON handler, so responses marked application/json are
            // read through the custom converters.
            Client.AddHandler("application/json", new NewtonsoftJsonSerializer(_jsonSerializer));

            // AnalyticsClient is null when its URI is empty or its setup threw, so the handler can
            // only be added when it exists.
            if (AnalyticsClient != null)
            {
                AnalyticsClient.AddHandler("application/json", new NewtonsoftJsonSerializer(_jsonSerializer));
            }

            // Any failure in building the market-data client is swallowed and leaves
            // MarketDataClient null, which in turn leaves GetExchangeAverage unavailable. When the
            // URI is empty the property is never assigned and stays at its default of null.
            try
            {
                var marketDataUri = ApplicationContext.Current.SettingsProvider.MarketDataUri;
                if (!string.IsNullOrEmpty(marketDataUri))
                {
                    MarketDataClient = new RestClient(marketDataUri)
                    {
                        Authenticator = new RefreshTokenAuthenticator(new AuthRequest()),
                        Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                        Proxy = WebRequest.DefaultWebProxy
                    };
                }
            }
            catch
            {
                MarketDataClient = null;
            }

            // All queued functions share one request queue bound to Client and one cache. Requests
            // for the other clients do not pass through this queue.
            var apiRequestQueue = new ApiRequestQueue(Client);
            var apiCache = new ApiCache();

            _functionGetPriceCalculationTypes = new FunctionGetPriceCalculationTypes(apiCache, apiRequestQueue);
            _functionGetInstruments = new FunctionGetInstruments(apiCache, apiRequestQueue);
            _functionGetInstrumentFields = new FunctionGetInstrumentFields(apiCache);
            _functionGetLatestPrice = new FunctionGetLatestPrice<LatestPriceRequestParameters>(apiCache, apiRequestQueue);
            _functionGetPrice = new FunctionGetPrice(apiCache, apiRequestQueue);
            _functionGetPriceHistory = new FunctionGetPriceHistory(apiCache, apiRequestQueue);
            _functionGetPriceHistoryWithForecast = new FunctionGetPriceHistoryWithForecast(apiCache, apiRequestQueue);
            _functionGetPriceHistoryNonPreliminary = new FunctionGetPriceHistoryNonPreliminary(apiCache, apiRequestQueue);
            _functionGetAvailableCurrencyConversions = new FunctionGetAvailableCurrencyConversions(apiCache, apiRequestQueue);
            _functionGetAvailableUnitofMeasureConversions = new FunctionGetAvailableUnitofMeasureConversions(apiCache, apiRequestQueue);

            // _functionGetExchangeAverage stays null without a market-data client.
            // GetExchangeAverage checks for that case before it is used.
            if (MarketDataClient != null)
            {
                _functionGetExchangeAverage = new FunctionGetExchangeAverage(apiCache, MarketDataClient);
            }
        }

        [ExcelFunction(Name = "GetPriceCalculationTypes", Category = "Melbedor", Description = "Returns price calculation types for the specified symbol.",
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceCalculationTypes(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default types are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order")] string directionString)
        {
            // An empty or unrecognised direction falls back to Horizontal for this function.
            var parameters = new PriceCalculationTypeRequestParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            // xlfCaller gives the reference of the calling cell, which is passed into every async
            // invocation.
            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceCalculationTypes.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns all available fields for a given symbol and price calculation type.", Category = "Melbedor",
            Name = "GetInstrumentFields", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetInstrumentFields(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "By default, the function returns the instrument fields for the actual price. To change it, specify the price calculation type that you are looking for. GetPriceCalculationTypes function will return a list of available types.")] string priceCalculationType,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default fields are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order")] string direction)
        {
            var parameters = new InstrumentFieldsRequestParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(direction, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetInstrumentFields.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns all Symbols and corresponding reference data that the user is authorised to access.", Category = "Melbedor",
            Name = "GetInstruments", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetInstruments(
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default symbols are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order")] string directionString,
            [ExcelArgument(Name = "Filter", Description = "If the parameter is filled in, the function filters the “Description” column based on ‘contains’ logic. If the parameter is left blank, the function returns all available symbols and reference data.")] string filter = "")
        {
            // Symbols default to a vertical listing, unlike the other list functions, which
            // default to horizontal. A blank filter returns every symbol.
            var parameters = new InstrumentsRequestParameters()
            {
                Direction = DirectionHelper.GetDirection(directionString, Direction.Vertical),
                Filter = filter
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetInstruments.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns the latest price data for the specified Symbol, Field, Price Calculation Type. Will convert prices to specified currency and/or unit of measure if these parameters are entered.",
            Category = "Melbedor", Name = "GetLatestPrice", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetLatestPrice(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "Returns the latest price data for the specified Symbol, Field and Price Calculation Type. Use the GetPriceCalculationTypes function to return a list of available types to return average or actual prices.")] string priceCalculationType,
            [ExcelArgument(Name = "Field", Description = "The price field e.g. Low, High. Use the GetInstrumentFields function to return all available fields for the specified symbol.")] string field,
            [ExcelArgument(Name = "TargetCurrency", Description = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.")] string targetCurrency,
            [ExcelArgument(Name = "TargetUnitOfMeasure", Description = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.")] string targetUnitOfMeasure)
        {
            var parameters = new LatestPriceRequestParameters()
            {
                Symbol = instrumentSymbol,
                PriceCalculationType = priceCalculationType,
                Field = field,
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetLatestPrice.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns the latest price data for the specified Symbol, Field, Price Calculation Type and Date. Will convert prices to specified currency and/or unit of measure if these parameters are entered.",
            Category = "Melbedor", Name = "GetPrice", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPrice(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "Returns the price data for the specified Symbol, Field, Date and Price Calculation Type. Use the GetPriceCalculationTypes function to return a list of available types to return average or actual prices.")] string priceCalculationType,
            [ExcelArgument(Name = "Field", Description = "The price field e.g. Low, High. Use the GetInstrumentFields function to return all available fields for the specified symbol.")] string field,
            [ExcelArgument(Name = "Date", Description = "Date for the price")] DateTime date,
            [ExcelArgument(Name = "TargetCurrency", Description = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.")] string targetCurrency,
            [ExcelArgument(Name = "TargetUnitOfMeasure", Description = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.")] string targetUnitOfMeasure)
        {
            var parameters = new PriceRequestParameters()
            {
                Symbol = instrumentSymbol,
                PriceCalculationType = priceCalculationType,
                Field = field,
                Date = date,
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPrice.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns price data history for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.",
            Category = "Melbedor", Name = "GetPriceHistory", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistory(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentsSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "Returns price history data for the specified Symbol, Field, Date(s) and Price Calculation Type. The GetPriceCalculationTypes function will return a list of available types to return average or actual prices.")] string priceCalculationType,
            [ExcelArgument(Name = "StartDate", Description = "By default, the prices are displayed from first available date. To change, input here the start of the historical price period")] DateTime startDate,
            [ExcelArgument(Name = "EndDate", Description = "By default the prices are displayed up to today. To change, input here the end of the historical price period")] DateTime endDate,
            [ExcelArgument(Name = "FillSetting", Description = "Determines how the function fills the gaps between the data points. Choose from the following values: ValueOnly (default), CarryForward, Null")] string fillSetting,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default dates are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order")] string direction,
            [ExcelArgument(Name = "AscendingDescending", Description = "By default prices are listed in descending chronological order. To change, input D for descending or A for ascending")] string ordering,
            [ExcelArgument(Name = "TargetCurrency", Description = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.")] string targetCurrency,
            [ExcelArgument(Name = "TargetUnitOfMeasure", Description = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.")] string targetUnitOfMeasure,
            [ExcelArgument(Name = "Field ", Description = "By default the function displays all available fields. To change, input the required field names. (E.g. Field1 = Low, Field2 = High, Field 3= Currency)")] params string[] fields)
        {
            // Several symbols can be requested in one cell by separating them with ';'. For
            // example, "A;B" gives two symbols.
            var parameters = new PriceHistoryRequestParameters()
            {
                Symbols = instrumentsSymbol.Split(';'),
                PriceCalculationType = priceCalculationType,
                StartDate = startDate,
                EndDate = new DateTimeOffset(endDate).IsExcelDateEmpty() ? default(DateTimeOffset) : endDate,
                FillSetting = EnumHelper.FromString(fillSetting, FillSetting.ValueOnly),
                Direction = DirectionHelper.GetDirection(direction, Direction.Vertical),
                Order = OrderHelper.GetOrder(ordering, Order.Descending),
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure,
                IncludePreliminary = true
            };

            // Fields must be set after the parameters are built, because the selection depends on
            // the price calculation type.
            parameters.SetRequestedFields(fields, priceCalculationType);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceHistory.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns price data history and the price forecast for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.",
            Category = "Melbedor", Name = "GetPriceHistoryWithForecast", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistoryWithForecast(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentsSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "Returns price history data for the specified Symbol, Field, Date(s) and Price Calculation Type. The GetPriceCalculationTypes function will return a list of available types to return average or actual prices.")] string priceCalculationType,
            [ExcelArgument(Name = "StartDate", Description = "By default, the prices are displayed from first available date. To change, input here the start of the historical price period")] DateTime startDate,
            [ExcelArgument(Name = "EndDate", Description = "By default the prices are displayed up to today. To change, input here the end of the historical price period")] DateTime endDate,
            [ExcelArgument(Name = "FillSetting", Description = "Determines how the function fills the gaps between the data points. Choose from the following values: ValueOnly (default), CarryForward, Null")] string fillSetting,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default dates are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order")] string direction,
            [ExcelArgument(Name = "AscendingDescending", Description = "By default prices are listed in descending chronological order. To change, input D for descending or A for ascending")] string ordering,
            [ExcelArgument(Name = "TargetCurrency", Description = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.")] string targetCurrency,
            [ExcelArgument(Name = "TargetUnitOfMeasure", Description = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.")] string targetUnitOfMeasure,
            [ExcelArgument(Name = "ForecastType", Description = "If the forecast type is F24M, then the function displays the forecast plus history. If the symbol does not have a forecast only history prices will be returned.")] string forecastType,
            [ExcelArgument(Name = "HidePreliminary", Description = "If HidePreliminary is false then the function returns both preliminary and non-preliminary price points, if true only non-preliminary price points are returned.")] string hidePreliminaryValue,
            [ExcelArgument(Name = "Fields", Description = "By default the function displays all available fields. To change, input the required field names separated by ';'. (E.g. Low;High;Currency)")] string fields)
        {
            // Only the text "true", in any letter case, hides preliminary points. Blank or any
            // other text, such as "yes" or "1", keeps them.
            var hidePreliminary = string.Equals(hidePreliminaryValue, bool.TrueString, StringComparison.OrdinalIgnoreCase);

            var parameters = new PriceHistoryWithForecastRequestParameters()
            {
                Symbols = instrumentsSymbol.Split(';'),
                PriceCalculationType = priceCalculationType,
                StartDate = startDate,
                EndDate = new DateTimeOffset(endDate).IsExcelDateEmpty() ? default(DateTimeOffset) : endDate,
                FillSetting = EnumHelper.FromString(fillSetting, FillSetting.ValueOnly),
                Direction = DirectionHelper.GetDirection(direction, Direction.Vertical),
                Order = OrderHelper.GetOrder(ordering, Order.Descending),
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure,
                IncludePreliminary = true,
                ForecastType = forecastType,
                HidePreliminary = hidePreliminary,
            };

            // Fields come in as one ';'-separated string rather than as separate arguments. Empty
            // pieces are dropped, so "Low;;High;" gives ["Low","High"] and a blank string gives an
            // empty array.
            var requestedFields = fields.Split(';').Where(s => !string.IsNullOrEmpty(s)).ToArray();
            // hidePreliminary is passed so that the field selection can take account of
            // preliminary points being hidden.
            parameters.SetRequestedFields(requestedFields, priceCalculationType, hidePreliminary);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceHistoryWithForecast.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Description = "Returns non preliminary price data history for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.",
            Category = "Melbedor", Name = "GetPriceHistoryNonPreliminary", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistoryNonPreliminary(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentsSymbol,
            [ExcelArgument(Name = "PriceCalculationType", Description = "Returns price history data for the specified Symbol, Field, Date(s) and Price Calculation Type. The GetPriceCalculationTypes function will return a list of available types to return average or actual prices.")] string priceCalculationType,
            [ExcelArgument(Name = "StartDate", Description = "By default, the prices are displayed from first available date. To change, input here the start of the historical price period")] DateTime startDate,
            [ExcelArgument(Name = "EndDate", Description = "By default the prices are displayed up to today. To change, input here the end of the historical price period")] DateTime endDate,
            [ExcelArgument(Name = "FillSetting", Description = "Determines how the function fills the gaps between the data points. Choose from the following values: ValueOnly (default), CarryForward, Null")] string fillSetting,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default dates are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order")] string direction,
            [ExcelArgument(Name = "AscendingDescending", Description = "By default prices are listed in descending chronological order. To change, input D for descending or A for ascending")] string ordering,
            [ExcelArgument(Name = "TargetCurrency", Description = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.")] string targetCurrency,
            [ExcelArgument(Name = "TargetUnitOfMeasure", Description = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.")] string targetUnitOfMeasure,
            [ExcelArgument(Name = "Field ", Description = "By default the function displays all available fields. To change, input the required field names. (E.g. Field1 = Low, Field2 = High, Field 3= Currency)")] params string[] fields)
        {
            // This request is built the same way as the one in GetPriceHistory, except that
            // IncludePreliminary is false.
            var parameters = new PriceHistoryRequestParameters()
            {
                Symbols = instrumentsSymbol.Split(';'),
                PriceCalculationType = priceCalculationType,
                StartDate = startDate,
                EndDate = new DateTimeOffset(endDate).IsExcelDateEmpty() ? default(DateTimeOffset) : endDate,
                FillSetting = EnumHelper.FromString(fillSetting, FillSetting.ValueOnly),
                Direction = DirectionHelper.GetDirection(direction, Direction.Vertical),
                Order = OrderHelper.GetOrder(ordering, Order.Descending),
                TargetCurrency = targetCurrency,
                TargetUnitOfMeasure = targetUnitOfMeasure,
                IncludePreliminary = false
            };

            // Fields arrive as separate Excel arguments through params, so no splitting is needed
            // here.
            parameters.SetRequestedFields(fields, priceCalculationType);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetPriceHistoryNonPreliminary.InvokeAsync(caller, parameters);
        }


        [ExcelFunction(Name = "GetAvailableCurrencyConversions", Category = "Melbedor", Description = "Returns the available currency conversions for the specified symbol.",
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetAvailableCurrencyConversions(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default currencies are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order")] string directionString)
        {
            var parameters = new AvailableCurrencyConversionsParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetAvailableCurrencyConversions.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Name = "GetAvailableUnitofMeasureConversions", Category = "Melbedor", Description = "Returns the available unit of measure conversions for the specified symbol.",
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetAvailableUnitofMeasureConversions(
            [ExcelArgument(Name = "Symbol", Description = "Melbedor symbol")] string instrumentSymbol,
            [ExcelArgument(Name = "VerticalHorizontalOrder", Description = "By default unit of measures are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order")] string directionString)
        {
            var parameters = new AvailableUnitofMeasureConversionsParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetAvailableUnitofMeasureConversions.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Name = "GetExchangeAverage", Category = "Melbedor",
            Description = "Returns a rounded exchange average value for the specified exchange, code, date and field.", HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetExchangeAverage(
            [ExcelArgument(Name = "Exchange", Description = "Exchange to query (e.g. LME)")] string exchange,
            [ExcelArgument(Name = "Code", Description = "Exchange average code (e.g. CA, ZN, PB)")] string code,
            [ExcelArgument(Name = "Date", Description = "Date for the price")] DateTime date,
            [ExcelArgument(Name = "Field", Description = "Defaults to askCash. Valid fields: bidCash, midCash, askCash, bid3M, mid3M, ask3M, bid15M, mid15M, ask15M, bidDec1, askDec1, bidDec2, askDec2, bidDec3, askDec3")] string field = "")
        {
            // Default to askCash if no field specified
            if (string.IsNullOrWhiteSpace(field))
            {
                field = FunctionGetExchangeAverage.DefaultField;
            }

            // When the market-data client could not be created, a readable message is returned to
            // the cell instead of calling into a null function object.
            if (_functionGetExchangeAverage == null)
            {
                return "Market Data API not configured. Please contact your administrator.";
            }

            var parameters = new ExchangeAverageRequestParameters
            {
                Exchange = exchange?.Trim(),
                Code = code?.Trim(),
                Date = date,
                Field = field.Trim()
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetExchangeAverage.InvokeAsync(caller, parameters);
        }

        [ExcelFunction(Name = "GetIndexCalculation", Category = "Melbedor",
            Description = "Performs cost index calculations.")]
        public static object GetIndexCalculation(
                [ExcelArgument(Name = "CalculationType", Description = "Calculation type name")] string calculationType,
                [ExcelArgument(Name = "Parameters", Description = "Optional parameters (each as separate argument)")] params object[] parameters
            )
        {
            // The update check runs first. If an update is required and the user is also logged
            // out, the cell shows the update message.
            if (UpdateAction.IsDeprecated)
            {
                return CommonValues.Messages.Errors.DeprecatedVersion;
            }
            // Index calculations are checked for login here, before any work is done. The other
            // functions in this class do not perform this check.
            if (!AuthenticationState.IsAuthenticated)
            {
                return CommonValues.Messages.Errors.Unauthorized;
            }
            // The optional arguments are passed on unchanged, in the order they appear in the cell
            // formula.
            return FunctionGetIndexCalculation.Instance.Execute(calculationType, parameters);
        }
    }
}
