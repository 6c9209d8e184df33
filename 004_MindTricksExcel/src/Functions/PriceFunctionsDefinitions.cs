/*
 * Exposes a set of price and reference-data worksheet functions to Excel through Excel-DNA
 * attributes. Each function turns its cell arguments into a request-parameters object and passes
 * it, with the calling cell's reference, to a matching function object's InvokeAsync, whose result
 * becomes the cell value. A static constructor runs once, before any of these functions first
 * executes. It builds up to three REST clients, one JSON serializer with custom converters, one
 * request queue over the main client, and one cache shared by every function object. The analytics
 * client, the market-data client and the exchange-average function exist only when their address
 * settings are non-empty and setup does not throw. The index-calculation function skips this
 * wiring: it checks version and login state, then calls a singleton.
 */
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
    /// <summary>
    /// All state lives in static members, so every cell and workbook calling these functions shares
    /// the same clients, cache, queue and function objects while the add-in is loaded.
    /// </summary>
    public static class PriceFunctionsDefinitions
    {
        /// <summary>
        /// Main API client. Unlike the other two clients, it is created outside any try/catch, so
        /// an exception while building it stops the type initializer, and every later use of this
        /// class then throws TypeInitializationException.
        /// </summary>
        public static IRestClient Client { get; }
        /// <summary>
        /// Null when the analytics address setting is null or empty, or when reading it or building
        /// the client throws, so any user of this property must check for null.
        /// </summary>
        public static IRestClient AnalyticsClient { get; }
        /// <summary>
        /// Null when the market-data address is null or empty, or when setup throws; its presence
        /// decides whether the exchange-average function object is created at all.
        /// </summary>
        public static IRestClient MarketDataClient { get; }

        /// <summary>
        /// One function object per worksheet function, each assigned only in the static constructor
        /// and reused for every call from every cell; readonly keeps them fixed after
        /// initialization.
        /// </summary>
        private static readonly FunctionGetPriceCalculationTypes _functionGetPriceCalculationTypes;
        private static readonly FunctionGetInstruments _functionGetInstruments;
        private static readonly FunctionGetInstrumentFields _functionGetInstrumentFields;
        /// <summary>
        /// Generic over its parameter type; closed here over LatestPriceRequestParameters, which is
        /// the type GetLatestPrice builds.
        /// </summary>
        private static readonly FunctionGetLatestPrice<LatestPriceRequestParameters> _functionGetLatestPrice;
        private static readonly FunctionGetPrice _functionGetPrice;
        private static readonly FunctionGetPriceHistory _functionGetPriceHistory;
        private static readonly FunctionGetPriceHistoryWithForecast _functionGetPriceHistoryWithForecast;
        /// <summary>
        /// Takes the same kind of request object as the plain history function but is a separate
        /// instance, so non-preliminary calls go through their own InvokeAsync path.
        /// </summary>
        private static readonly FunctionGetPriceHistoryNonPreliminary _functionGetPriceHistoryNonPreliminary;
        private static readonly FunctionGetAvailableCurrencyConversions _functionGetAvailableCurrencyConversions;
        private static readonly FunctionGetAvailableUnitofMeasureConversions _functionGetAvailableUnitofMeasureConversions;
        /// <summary>
        /// Stays null when no market-data client exists; GetExchangeAverage checks for that before
        /// using it.
        /// </summary>
        private static readonly FunctionGetExchangeAverage _functionGetExchangeAverage;

        /// <summary>
        /// The CLR runs this once, on first access to any static member, and finishes before any
        /// worksheet function body runs. Handler registration and the null checks below are
        /// therefore settled before a request can be made.
        /// </summary>
        static PriceFunctionsDefinitions()
        {
            // Each client gets its own refresh-token authenticator, the request timeout from
            // settings and the system default web proxy.
            Client = new RestClient(ApplicationContext.Current.SettingsProvider.MindTricksUri)
            {
                Authenticator = new RefreshTokenAuthenticator(new AuthRequest()),
                Timeout = ApplicationContext.Current.SettingsProvider.RequestTimeout,
                Proxy = WebRequest.DefaultWebProxy
            };

            // Initialise AnalyticsClient
            try
            {
                // Reading the setting sits inside the try, so a failing settings provider only
                // leaves analytics off instead of breaking the whole type initializer.
                var analyticsUri = ApplicationContext.Current.SettingsProvider.AnalyticsUri;
                // A null or empty address is treated as analytics being switched off.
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
                // Any exception from reading the setting or building the client is swallowed here,
                // leaving AnalyticsClient null.
                AnalyticsClient = null;
            }

            // One serializer with three custom converters is shared by the main and analytics
            // clients. ApiReferenceDataConverter, ApiPriceConverter and ApiForecastPriceConverter
            // therefore take part in every application/json response either client deserializes.
            var jsonSerializer = new JsonSerializer();
            jsonSerializer.Converters.Add(new ApiReferenceDataConverter());
            jsonSerializer.Converters.Add(new ApiPriceConverter());
            jsonSerializer.Converters.Add(new ApiForecastPriceConverter());

            // Registers the Newtonsoft-backed serializer as the deserializer for responses whose
            // content type is application/json on the main client.
            Client.AddHandler("application/json", new NewtonsoftJsonSerializer(jsonSerializer));

            // Guarded because the analytics block above may have left this client null.
            if (AnalyticsClient != null)
            {
                AnalyticsClient.AddHandler("application/json", new NewtonsoftJsonSerializer(jsonSerializer));
            }

            // Same pattern as analytics: an empty setting or an exception leaves MarketDataClient
            // null. This client is not given the shared JSON handler here.
            try
            {
                var marketDataUri = ApplicationContext.Current.SettingsProvider.MarketDataUri;
                // When the address is empty, nothing is assigned and the property keeps its
                // default of null.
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

            // The queue wraps only the main client, so every function object built with it sends
            // its requests through Client. The same queue and cache instances are handed to all of
            // them.
            var apiRequestQueue = new ApiRequestQueue(Client);
            var apiCache = new ApiCache();

            _functionGetPriceCalculationTypes = new FunctionGetPriceCalculationTypes(apiCache, apiRequestQueue);
            _functionGetInstruments = new FunctionGetInstruments(apiCache, apiRequestQueue);
            // Built with the cache only, without the request queue its neighbours receive.
            _functionGetInstrumentFields = new FunctionGetInstrumentFields(apiCache);
            _functionGetLatestPrice = new FunctionGetLatestPrice<LatestPriceRequestParameters>(apiCache, apiRequestQueue);
            _functionGetPrice = new FunctionGetPrice(apiCache, apiRequestQueue);
            _functionGetPriceHistory = new FunctionGetPriceHistory(apiCache, apiRequestQueue);
            _functionGetPriceHistoryWithForecast = new FunctionGetPriceHistoryWithForecast(apiCache, apiRequestQueue);
            _functionGetPriceHistoryNonPreliminary = new FunctionGetPriceHistoryNonPreliminary(apiCache, apiRequestQueue);
            _functionGetAvailableCurrencyConversions = new FunctionGetAvailableCurrencyConversions(apiCache, apiRequestQueue);
            _functionGetAvailableUnitofMeasureConversions = new FunctionGetAvailableUnitofMeasureConversions(apiCache, apiRequestQueue);

            // The exchange-average function needs the market-data client, so it is created only
            // when that client exists.
            if (MarketDataClient != null)
            {
                // Receives the market-data client directly instead of the shared queue, so its
                // requests do not pass through ApiRequestQueue.
                _functionGetExchangeAverage = new FunctionGetExchangeAverage(apiCache, MarketDataClient);
            }
        }

        /// <summary>
        /// Lists calculation types for one symbol. Direction is parsed by DirectionHelper with
        /// Horizontal as the fallback argument, and whatever InvokeAsync returns goes back to Excel
        /// as the cell's value.
        /// </summary>
        [ExcelFunction(Name = CommonValues.Functions.GetPriceCalculationTypesName, Category = CommonValues.ExcelCategory, Description = CommonValues.Functions.GetPriceCalculationTypesDescription,
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceCalculationTypes(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionCalculationTypes)] string directionString)
        {
            var parameters = new PriceCalculationTypeRequestParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            // xlfCaller gives the reference of the cell or range that invoked the function.
            // Passing it on lets the function object tie its result to that caller.
            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceCalculationTypes.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// Builds parameters from the symbol and direction, with Horizontal as the direction
        /// fallback. Its function object has no request queue and works with the shared cache only.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetInstrumentFieldsDescription, Category = CommonValues.ExcelCategory,
            Name = CommonValues.Functions.GetInstrumentFieldsName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetInstrumentFields(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetInstrumentFields)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionFields)] string direction)
        {
            var parameters = new InstrumentFieldsRequestParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(direction, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetInstrumentFields.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// Direction falls back to Vertical here, unlike the symbol-based list functions, which
        /// fall back to Horizontal. The filter defaults to an empty string when the C# caller omits
        /// it.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetInstrumentsDescription, Category = CommonValues.ExcelCategory,
            Name = CommonValues.Functions.GetInstrumentsName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetInstruments(
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionInstruments)] string directionString,
            [ExcelArgument(Name = CommonValues.Parameters.FilterName, Description = CommonValues.Parameters.FilterDescription)] string filter = "")
        {
            var parameters = new InstrumentsRequestParameters()
            {
                Direction = DirectionHelper.GetDirection(directionString, Direction.Vertical),
                Filter = filter
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetInstruments.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// All five arguments are copied into the request as given, with no trimming or defaulting,
        /// so null or empty strings reach LatestPriceRequestParameters unchanged.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetLatestPriceDescription,
            Category = CommonValues.ExcelCategory, Name = CommonValues.Functions.GetLatestPriceName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetLatestPrice(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetLatestPrice)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.FieldName, Description = CommonValues.Parameters.FieldDescription)] string field,
            [ExcelArgument(Name = CommonValues.Parameters.TargetCurrencyName, Description = CommonValues.Parameters.TargetCurrencyDescription)] string targetCurrency,
            [ExcelArgument(Name = CommonValues.Parameters.TargetUnitOfMeasureName, Description = CommonValues.Parameters.TargetUnitOfMeasureDescription)] string targetUnitOfMeasure)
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


        /// <summary>
        /// Same shape as GetLatestPrice plus a date. Excel-DNA has already converted the date
        /// argument to DateTime, and it is passed through without the empty-date check the history
        /// functions apply.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetPriceDescription,
            Category = CommonValues.ExcelCategory, Name = CommonValues.Functions.GetPriceName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPrice(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetPrice)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.FieldName, Description = CommonValues.Parameters.FieldDescription)] string field,
            [ExcelArgument(Name = CommonValues.Parameters.DateName, Description = CommonValues.Parameters.DateDescription)] DateTime date,
            [ExcelArgument(Name = CommonValues.Parameters.TargetCurrencyName, Description = CommonValues.Parameters.TargetCurrencyDescription)] string targetCurrency,
            [ExcelArgument(Name = CommonValues.Parameters.TargetUnitOfMeasureName, Description = CommonValues.Parameters.TargetUnitOfMeasureDescription)] string targetUnitOfMeasure)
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


        /// <summary>
        /// Several symbols and any number of field names are accepted. Fields come as trailing
        /// arguments collected by params into a string array.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetPriceHistoryDescription,
            Category = CommonValues.ExcelCategory, Name = CommonValues.Functions.GetPriceHistoryName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistory(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentsSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetPriceHistory)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.StartDateName, Description = CommonValues.Parameters.StartDateDescription)] DateTime startDate,
            [ExcelArgument(Name = CommonValues.Parameters.EndDateName, Description = CommonValues.Parameters.EndDateDescription)] DateTime endDate,
            [ExcelArgument(Name = CommonValues.Parameters.FillSettingName, Description = CommonValues.Parameters.FillSettingDescription)] string fillSetting,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionPrices)] string direction,
            [ExcelArgument(Name = CommonValues.Parameters.AscendingDescendingName, Description = CommonValues.Parameters.AscendingDescendingDescription)] string ordering,
            [ExcelArgument(Name = CommonValues.Parameters.TargetCurrencyName, Description = CommonValues.Parameters.TargetCurrencyDescription)] string targetCurrency,
            [ExcelArgument(Name = CommonValues.Parameters.TargetUnitOfMeasureName, Description = CommonValues.Parameters.TargetUnitOfMeasureDescription)] string targetUnitOfMeasure,
            [ExcelArgument(Name = CommonValues.Parameters.FieldsName, Description = CommonValues.Parameters.FieldsDescription)] params string[] fields)
        {
            // Symbols splits on ';' without dropping blanks: "A;B" gives two entries, and "A;;B"
            // gives three with an empty middle one. An end date that IsExcelDateEmpty reports as
            // empty becomes default(DateTimeOffset); otherwise endDate converts implicitly. Fill
            // setting, direction and order fall back to ValueOnly, Vertical and Descending, and
            // preliminary values are included.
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

            // Runs after the initializer because it uses the trailing fields array together with
            // the calculation type to set which fields the request asks for.
            parameters.SetRequestedFields(fields, priceCalculationType);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceHistory.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// Differs from GetPriceHistory in three ways. It adds a forecast type, adds a
        /// hide-preliminary flag, and takes fields as one semicolon-separated string instead of
        /// trailing arguments.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetPriceHistoryWithForecastDescription,
            Category = CommonValues.ExcelCategory, Name = CommonValues.Functions.GetPriceHistoryWithForecastName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistoryWithForecast(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentsSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetPriceHistory)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.StartDateName, Description = CommonValues.Parameters.StartDateDescription)] DateTime startDate,
            [ExcelArgument(Name = CommonValues.Parameters.EndDateName, Description = CommonValues.Parameters.EndDateDescription)] DateTime endDate,
            [ExcelArgument(Name = CommonValues.Parameters.FillSettingName, Description = CommonValues.Parameters.FillSettingDescription)] string fillSetting,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionPrices)] string direction,
            [ExcelArgument(Name = CommonValues.Parameters.AscendingDescendingName, Description = CommonValues.Parameters.AscendingDescendingDescription)] string ordering,
            [ExcelArgument(Name = CommonValues.Parameters.TargetCurrencyName, Description = CommonValues.Parameters.TargetCurrencyDescription)] string targetCurrency,
            [ExcelArgument(Name = CommonValues.Parameters.TargetUnitOfMeasureName, Description = CommonValues.Parameters.TargetUnitOfMeasureDescription)] string targetUnitOfMeasure,
            [ExcelArgument(Name = CommonValues.Parameters.ForecastTypeName, Description = CommonValues.Parameters.ForecastTypeDescription)] string forecastType,
            [ExcelArgument(Name = CommonValues.Parameters.HidePreliminaryName, Description = CommonValues.Parameters.HidePreliminaryDescription)] string hidePreliminaryValue,
            [ExcelArgument(Name = CommonValues.Parameters.FieldsArrayName, Description = CommonValues.Parameters.FieldsArrayDescription)] string fields)
        {
            // Only a case-insensitive match with bool.TrueString enables hiding. "TRUE" or "true"
            // gives true, while "1", "yes", an empty string or null give false.
            var hidePreliminary = string.Equals(hidePreliminaryValue, bool.TrueString, StringComparison.OrdinalIgnoreCase);

            // IncludePreliminary is still set to true. Hiding is carried separately in
            // HidePreliminary and is also passed to SetRequestedFields below. The forecast type is
            // passed through as given.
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

            // Empty pieces are removed after splitting, so "Close;;High;" yields just Close and
            // High. An empty string yields an empty array.
            var requestedFields = fields.Split(';').Where(s => !string.IsNullOrEmpty(s)).ToArray();
            // The hide flag is passed here as well as on the parameters, so it is available while
            // the requested fields are chosen.
            parameters.SetRequestedFields(requestedFields, priceCalculationType, hidePreliminary);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetPriceHistoryWithForecast.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// Identical to GetPriceHistory in parsing and defaults, except that IncludePreliminary is
        /// false and a separate function object handles the call.
        /// </summary>
        [ExcelFunction(Description = CommonValues.Functions.GetPriceHistoryNonPreliminaryDescription,
            Category = CommonValues.ExcelCategory, Name = CommonValues.Functions.GetPriceHistoryNonPreliminaryName, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetPriceHistoryNonPreliminary(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentsSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.PriceCalculationTypeName, Description = CommonValues.Parameters.PriceCalculationTypeDescriptionGetPriceHistory)] string priceCalculationType,
            [ExcelArgument(Name = CommonValues.Parameters.StartDateName, Description = CommonValues.Parameters.StartDateDescription)] DateTime startDate,
            [ExcelArgument(Name = CommonValues.Parameters.EndDateName, Description = CommonValues.Parameters.EndDateDescription)] DateTime endDate,
            [ExcelArgument(Name = CommonValues.Parameters.FillSettingName, Description = CommonValues.Parameters.FillSettingDescription)] string fillSetting,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionPrices)] string direction,
            [ExcelArgument(Name = CommonValues.Parameters.AscendingDescendingName, Description = CommonValues.Parameters.AscendingDescendingDescription)] string ordering,
            [ExcelArgument(Name = CommonValues.Parameters.TargetCurrencyName, Description = CommonValues.Parameters.TargetCurrencyDescription)] string targetCurrency,
            [ExcelArgument(Name = CommonValues.Parameters.TargetUnitOfMeasureName, Description = CommonValues.Parameters.TargetUnitOfMeasureDescription)] string targetUnitOfMeasure,
            [ExcelArgument(Name = CommonValues.Parameters.FieldsName, Description = CommonValues.Parameters.FieldsDescription)] params string[] fields)
        {
            // Same symbol split, empty-end-date handling and fallbacks as GetPriceHistory:
            // Vertical direction, Descending order and ValueOnly fill.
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

            parameters.SetRequestedFields(fields, priceCalculationType);

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetPriceHistoryNonPreliminary.InvokeAsync(caller, parameters);
        }


        /// <summary>
        /// Lists the currency conversions available for one symbol, with direction falling back to
        /// Horizontal.
        /// </summary>
        [ExcelFunction(Name = CommonValues.Functions.GetAvailableCurrencyConversionsName, Category = CommonValues.ExcelCategory, Description = CommonValues.Functions.GetAvailableCurrencyConversionsDescription,
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetAvailableCurrencyConversions(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionCurrencies)] string directionString)
        {
            var parameters = new AvailableCurrencyConversionsParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetAvailableCurrencyConversions.InvokeAsync(caller, parameters);
        }

        /// <summary>
        /// Mirrors GetAvailableCurrencyConversions for unit-of-measure conversions, also falling
        /// back to Horizontal.
        /// </summary>
        [ExcelFunction(Name = CommonValues.Functions.GetAvailableUnitofMeasureConversionsName, Category = CommonValues.ExcelCategory, Description = CommonValues.Functions.GetAvailableUnitofMeasureConversionsDescription,
            HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetAvailableUnitofMeasureConversions(
            [ExcelArgument(Name = CommonValues.Parameters.SymbolName, Description = CommonValues.Parameters.SymbolDescription)] string instrumentSymbol,
            [ExcelArgument(Name = CommonValues.Parameters.VerticalHorizontalOrderName, Description = CommonValues.Parameters.VerticalHorizontalOrderDescriptionUnitOfMeasures)] string directionString)
        {
            var parameters = new AvailableUnitofMeasureConversionsParameters()
            {
                Symbol = instrumentSymbol,
                Direction = DirectionHelper.GetDirection(directionString, Direction.Horizontal)
            };

            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);

            return _functionGetAvailableUnitofMeasureConversions.InvokeAsync(caller, parameters);
        }

        /// <summary>
        /// Unlike the other price functions, it uses the market-data client and can answer with a
        /// plain text message when that client was not configured.
        /// </summary>
        [ExcelFunction(Name = CommonValues.Functions.GetExchangeAverageName, Category = CommonValues.ExcelCategory,
            Description = CommonValues.Functions.GetExchangeAverageDescription, HelpTopic = "https://help.addin.example/en_US/excel-add-in-help")]
        public static object GetExchangeAverage(
            [ExcelArgument(Name = "Exchange", Description = "Exchange to query (e.g. LME)")] string exchange,
            [ExcelArgument(Name = "Code", Description = "Exchange average code (e.g. CA, ZN, PB)")] string code,
            [ExcelArgument(Name = CommonValues.Parameters.DateName, Description = CommonValues.Parameters.DateDescription)] DateTime date,
            [ExcelArgument(Name = CommonValues.Parameters.FieldName, Description = "Defaults to askCash. Valid fields: bidCash, midCash, askCash, bid3M, mid3M, ask3M, bid15M, mid15M, ask15M, bidDec1, askDec1, bidDec2, askDec2, bidDec3, askDec3")] string field = "")
        {
            // Default to askCash if no field specified
            if (string.IsNullOrWhiteSpace(field))
            {
                // Applied before the configuration check. Null, empty and whitespace-only field
                // arguments all take FunctionGetExchangeAverage.DefaultField.
                field = FunctionGetExchangeAverage.DefaultField;
            }

            // Null when the market-data client could not be created at startup. Returning a string
            // puts the message in the cell rather than an Excel error value.
            if (_functionGetExchangeAverage == null)
            {
                return "Market Data API not configured. Please contact your administrator.";
            }

            // Exchange and code are trimmed through ?., so a null argument stays null instead of
            // throwing. The field is trimmed too, so " midCash " becomes "midCash".
            var parameters = new ExchangeAverageRequestParameters
            {
                Exchange = exchange?.Trim(),
                Code = code?.Trim(),
                Date = date,
                Field = field.Trim()
            };

            // As in the other functions, the caller reference ties the async result to the
            // invoking cell.
            var caller = (ExcelReference)XlCall.Excel(XlCall.xlfCaller);
            return _functionGetExchangeAverage.InvokeAsync(caller, parameters);
        }

        /// <summary>
        /// Does not use the shared clients, cache or queue. It returns whatever the
        /// FunctionGetIndexCalculation singleton's Execute returns, with no caller reference.
        /// </summary>
        [ExcelFunction(Name = "GetIndexCalculation", Category = CommonValues.ExcelCategory,
            Description = "Performs cost index calculations.")]
        public static object GetIndexCalculation(
                [ExcelArgument(Name = "CalculationType", Description = "Calculation type name")] string calculationType,
                [ExcelArgument(Name = "Parameters", Description = "Optional parameters (each as separate argument)")] params object[] parameters
            )
        {
            // The deprecation check comes first, so a deprecated version reports that message even
            // when the user is also not signed in.
            if (UpdateAction.IsDeprecated)
            {
                return CommonValues.Messages.Errors.DeprecatedVersion;
            }
            // Only reached on a supported version. An unauthenticated state returns the
            // Unauthorized message text as the cell value.
            if (!AuthenticationState.IsAuthenticated)
            {
                return CommonValues.Messages.Errors.Unauthorized;
            }
            // params gathers every argument after the calculation type into the object array, in
            // order, and it is handed on unchanged.
            return FunctionGetIndexCalculation.Instance.Execute(calculationType, parameters);
        }
    }
}
