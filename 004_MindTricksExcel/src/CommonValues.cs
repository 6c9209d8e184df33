using System;
using System.Reflection;
using ExcelDna.Integration;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Models.Requests;

namespace Mind.Tricks.Excel
{
    public static class CommonValues
    {
        /// <summary>
        /// Windows CRLF pair; the legacy descriptions further down embed the same two characters
        /// directly.
        /// </summary>
        private const string NewLine = "\r\n";

        // User visible values
        public const string ExcelCategory = "Melbedor";
        /// <summary>
        /// Same text as ExcelCategory with a suffix, which gives a separate category name for
        /// compatibility functions.
        /// </summary>
        public const string ExcelLegacyCategory = "Melbedor - Compatibility";
        public const string ExcelAddinVendor = "Melbedor";
        public const string ExcelAddinName = "Melbedor Excel Add-in";

        public const string InProgress = "InProgress";

        /// <summary>
        /// This is the OpenID Connect end-session query parameter that carries a previously issued
        /// ID token.
        /// </summary>
        public const string EndSessionTokenParameterName = "id_token_hint";

        /// <summary>
        /// Bare file names with no directory; where the file lives is up to the code that reads or
        /// writes it.
        /// </summary>
        public const string TokenFileName = "token.dat";

        public const string UpdateCheckFileName = "updateCheck.dat";

        /// <summary>
        /// Custom format with a four-digit year and zero-padded month and day, so formatted dates
        /// sort correctly as plain text.
        /// </summary>
        public const string RequestDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// These two key strings differ only in the kind of conversion they name.
        /// </summary>
        public const string AllAvailableCurrencyConversionsKey = "AllAvailableCurrencyConversions";
        public const string AllAvailableUnitofMeasureConversionsKey = "AllAvailableUnitofMeasureConversions";

        //Numbers
        public const int ShiftOne = 1;
        public const int LoopProtectionTime = 5;

        //Price Calculation Types - do not change the values!
        public const string PriceCalculationTypeWeeklyAverage = "WeeklyAverage";
        public const string PriceCalculationTypeQuarterlyAverage = "QuarterlyAverage";
        public const string PriceCalculationTypeMonthlyAverage = "MonthlyAverage";
        public const string PriceCalculationTypeYearlyAverage = "YearlyAverage";

        public static class About
        {
            /// <summary>
            /// GetExecutingAssembly returns the assembly that contains this code, so the version
            /// shown is that of whichever add-in build is loaded.
            /// </summary>
            public static readonly Version ClientVersion = Assembly.GetExecutingAssembly().GetName().Version;

            /// <summary>
            /// The year comes from the clock when About is first used, not when the code is built.
            /// A session that runs past New Year keeps the old year until restart.
            /// </summary>
            public static readonly string Copyright = $"© Melbedor {DateTimeOffset.Now.Year}";

            public const string UpToDateMessage = "You are using the latest version of the software.";

            /// <summary>
            /// Ends with a space so a version string can be appended directly.
            /// </summary>
            public const string VersionInfo = "Add-in version: ";

            /// <summary>
            /// Together with NewVersionAfterText, this text goes before and after a version number;
            /// any spacing around the number is left to the code that joins them.
            /// </summary>
            public const string NewVersionBeforeText = "New version";

            public const string NewVersionAfterText = "found";

            public const string CheckForUpdatesButtonText = "Check for updates";

            public const string CheckForUpdatesButtonInfoMessage = "Click to get latest version of plugin via Internet";

            public const string Description = "Melbedor Group aims to provide leading pricing intelligence, including independent industry benchmarks, for the metal and mining industry. The group’s global portfolio of news, analysis, conferences and insight services complement these price benchmarks.";

            /// <summary>
            /// Ends at "from" with no trailing space or location, so the code that shows it must
            /// append the download place.
            /// </summary>
            public const string ContactAdministratorMessage = "Please contact your system administrator to install the latest version. The new version can be downloaded from";

            public const string UpdatesManagedByAdministratorMessage = "Updates are managed by your system administrator. Please contact them for further information.";
        }

        #region Output Messages(Not in resource file)
        public static class Messages
        {
            public static class Errors
            {
                #region Syntax error
                /// <summary>
                /// Cell error texts all start with "#N/A ". They are ordinary strings, so Excel
                /// functions such as ISNA and ISERROR treat them as text, not as error values.
                /// </summary>
                public const string NoPriceCalculationType = "#N/A Price calculation type not found";
                public const string StartDateGreaterThanEndDate = "#N/A StartDate is greater than the EndDate";

                public const string NoInstrumentsForFilter = "#N/A No instruments available for selected filter";
                /// <summary>
                /// Prefixes any message, e.g. Error("Bad symbol") gives "#N/A Bad symbol". A null
                /// message gives just "#N/A ", because string concatenation treats null as empty.
                /// </summary>
                public static string Error(string errorMessage)
                {
                    return "#N/A " + errorMessage;
                }
                /// <summary>
                /// Field("Hgh") gives "#N/A Invalid field: Hgh".
                /// </summary>
                public static string Field(string fieldName)
                {
                    return "#N/A Invalid field: " + fieldName;
                }

                /// <summary>
                /// Parameter("Order") gives "#N/A Invalid parameter: Order".
                /// </summary>
                public static string Parameter(string parameterName)
                {
                    return "#N/A Invalid parameter: " + parameterName;
                }
                #endregion

                #region Not authorized

                public const string Unauthorized = "#N/A Log in required";
                #endregion

                #region Client/server version error

                public const string DeprecatedVersion = "#N/A Update required";
                #endregion

                #region Unknown error

                /// <summary>
                /// The fallback for failures that match no other category; the cell shows "#N/A
                /// N/A".
                /// </summary>
                public const string Unknown = "#N/A N/A";
                #endregion

                #region Timeout

                public const string TimeOut = "#N/A Timeout";
                #endregion

                #region Conversion errors
                /// <summary>
                /// The symbol is inserted as given, e.g. "ABC" gives "#N/A There are no available
                /// conversions for instrument ABC".
                /// </summary>
                public static string NoAvailableConversionsFor(string symbol)
                {
                    return $"#N/A There are no available conversions for instrument {symbol}";
                }
                #endregion

                #region No data
                /// <summary>
                /// Unlike the other values in this region, this one has no "#N/A " prefix.
                /// </summary>
                public const string NoData = "No data";
                /// <summary>
                /// The {0:d} format uses the current culture's short date pattern, so the same date
                /// reads differently under different regional settings.
                /// </summary>
                public static string NoPricesBeforeDate(DateTimeOffset date)
                {
                    return string.Format("#N/A No price available before {0:d}", date);
                }
                /// <summary>
                /// The calculation type comes first and the date second, each formatted as in
                /// NoPricesBeforeDate.
                /// </summary>
                public static string NoPricesBeforeDateForCalculationType(string calculationType, DateTimeOffset date)
                {
                    return string.Format("#N/A No price available for {0} before {1:d}", calculationType, date);
                }
                public static string NoPricesForCalculationType(string calculationType)
                {
                    return $"#N/A No price available for {calculationType}";
                }

                /// <summary>
                /// The target currency comes first and then the date, which uses the culture's
                /// short date pattern.
                /// </summary>
                public static string NoConversionRateForDate(string currency, DateTimeOffset date)
                {
                    return string.Format("#N/A No conversion rate available to {0} for {1:d}", currency, date);
                }

                #endregion

                #region Server response error

                /// <summary>
                /// ServerError("timeout") gives "#N/A Server error: timeout"; the server's text is
                /// passed through unchanged.
                /// </summary>
                public static string ServerError(string errorMessage)
                {
                    return $"#N/A Server error: {errorMessage}";
                }

                #endregion

                #region About errors
                /// <summary>
                /// The About-dialog errors here and the click-dialog texts below carry no "#N/A "
                /// prefix.
                /// </summary>
                public const string UpdateServer = "Could not reach update server";

                public const string FileServer = "Could not reach file server";
                #endregion

                #region Click dialog
                public const string BoxTitle = "Error";

                public const string SelectCell = "Please select starting cell";

                public const string LoadingInProgress = "Please wait for data to load";

                public const string FieldsNotSelected = "Please select at least one field";

                public const string InstrumentsNotSelected = "Please select at least one instrument";
                #endregion

                #region Obsolete
                /// <summary>
                /// FieldDeprecated("Close", "Mid") gives "Close is deprecated. Please use Mid
                /// instead"; there is no "#N/A " prefix and no trailing period.
                /// </summary>
                public static string FieldDeprecated(string fieldName, string newFieldName)
                {
                    return $"{fieldName} is deprecated. Please use {newFieldName} instead";
                }
                #endregion
            }

            public static class Info
            {
                /// <summary>
                /// GettingData(3, 2) gives text ending in "; 3 queued; 2 in progress"; the counts
                /// are shown exactly as passed.
                /// </summary>
                public static string GettingData(int queued, int inProgress)
                {
                    return $"Fetching data from Melbedor; {queued} queued; {inProgress} in progress";
                }
            }
        }

        #endregion

        #region Excel values
        public static class ParameterValues
        {
            /// <summary>
            /// These are single lowercase letters, while the parameter descriptions ask users to
            /// type uppercase H, V, A or D.
            /// </summary>
            public const string HorizontalDirection = "h"; //Horizontal data adjacency;
            public const string VerticalDirection = "v"; //Vertical data adjacency;
            public const string DescendingOrder = "d";
            public const string AscendingOrder = "a";

            public static class Defaults
            {
                /// <summary>
                /// Matches the FillSettingDescription text, which names ValueOnly as the default.
                /// </summary>
                public const FillSetting FillSettingDefaultValue = FillSetting.ValueOnly;

                /// <summary>
                /// Two spellings of the actual-price type, both listed as default values; unlike
                /// the members around it, this is a static array field, not a const.
                /// </summary>
                public static string[] PriceCalculationTypeDefaultValues = new string[] { "Actual", "Actuals" };
            }
        }

        public static class ForwardCodes
        {
            /// <summary>
            /// Each value is its own identifier, e.g. M1 is "M1", so a name and its value cannot
            /// differ.
            /// </summary>
            public const string M1 = nameof(M1);
            public const string M2 = nameof(M2);
            public const string M3 = nameof(M3);
            public const string M4 = nameof(M4);
            public const string M5 = nameof(M5);
            public const string M6 = nameof(M6);
            public const string M7 = nameof(M7);
            public const string M8 = nameof(M8);
            public const string M9 = nameof(M9);
        }

        /// <summary>
        /// Each worksheet function has a region holding a Name, a Description and a HelpTopic;
        /// every HelpTopic here points to the same help page.
        /// </summary>
        public static class Functions
        {
            #region GetPriceCalculationTypes
            public const string GetPriceCalculationTypesName = "GetPriceCalculationTypes";

            public const string GetPriceCalculationTypesDescription = "Returns price calculation types for the specified symbol.";

            public const string GetPriceCalculationTypesHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetLatestPrice
            public const string GetLatestPriceName = "GetLatestPrice";

            /// <summary>
            /// GetLatestPrice takes no date, while GetPrice below adds a Date; otherwise the two
            /// descriptions list the same inputs and the same optional conversions.
            /// </summary>
            public const string GetLatestPriceDescription = "Returns the latest price data for the specified Symbol, Field, Price Calculation Type. Will convert prices to specified currency and/or unit of measure if these parameters are entered.";

            public const string GetLatestPriceHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetInstruments
            public const string GetInstrumentsName = "GetInstruments";

            public const string GetInstrumentsDescription = "Returns all Symbols and corresponding reference data that the user is authorised to access.";

            public const string GetInstrumentsHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetInstrumentFields
            public const string GetInstrumentFieldsName = "GetInstrumentFields";

            public const string GetInstrumentFieldsDescription = "Returns all available fields for a given symbol and price calculation type.";

            public const string GetInstrumentFieldsHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetPrice

            public const string GetPriceName = "GetPrice";

            public const string GetPriceDescription = "Returns the latest price data for the specified Symbol, Field, Price Calculation Type and Date. Will convert prices to specified currency and/or unit of measure if these parameters are entered.";

            public const string GetPriceHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetPriceHistory

            public const string GetPriceHistoryName = "GetPriceHistory";

            /// <summary>
            /// GetPriceHistory, GetPriceHistoryWithForecast and GetPriceHistoryNonPreliminary share
            /// one pattern: the base history, history plus forecast, and history limited to
            /// non-preliminary points.
            /// </summary>
            public const string GetPriceHistoryDescription = "Returns price data history for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.";

            public const string GetPriceHistoryHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetPriceHistoryWithForecast

            public const string GetPriceHistoryWithForecastName = "GetPriceHistoryWithForecast";

            public const string GetPriceHistoryWithForecastDescription = "Returns price data history and the price forecast for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.";

            public const string GetPriceHistoryWithForecastHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";

            #endregion

            #region GetPriceHistoryNonPreliminary

            public const string GetPriceHistoryNonPreliminaryName = "GetPriceHistoryNonPreliminary";

            public const string GetPriceHistoryNonPreliminaryDescription = "Returns non preliminary price data history for the selected Symbol. Will convert price data history to specified currency and/or unit of measure if these parameters are entered.";

            public const string GetPriceHistoryNonPreliminaryHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";

            #endregion
            #region GetAvailableCurrencyConversions

            public const string GetAvailableCurrencyConversionsName = "GetAvailableCurrencyConversions";

            public const string GetAvailableCurrencyConversionsDescription = "Returns the available currency conversions for the specified symbol.";

            public const string GetAvailableCurrencyConversionsHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetAvailableUnitofMeasureConversions
            public const string GetAvailableUnitofMeasureConversionsName = "GetAvailableUnitofMeasureConversions";

            public const string GetAvailableUnitofMeasureConversionsDescription = "Returns the available unit of measure conversions for the specified symbol.";

            public const string GetAvailableUnitofMeasureConversionsHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion

            #region GetExchangeAverage
            public const string GetExchangeAverageName = "GetExchangeAverage";

            /// <summary>
            /// This is the only description here that promises a rounded value, and it is keyed by
            /// exchange, code, date and field instead of by symbol.
            /// </summary>
            public const string GetExchangeAverageDescription = "Returns a rounded exchange average value for the specified exchange, code, date and field.";

            public const string GetExchangeAverageHelpTopic = "https://help.melbedor.example/en_US/excel-add-in-help";
            #endregion
        }

        /// <summary>
        /// Any reference to this class draws an obsolete warning at build time, because the
        /// attribute carries no message.
        /// </summary>
        [Obsolete]
        public static class LegacyFunctions
        {
            #region Obsolete functions
            public const string GetLatestPriceDataName = "GetLatestPriceData";

            /// <summary>
            /// Each legacy description contains a CRLF that splits it into an "[Obsolete]" line and
            /// a Note line naming the replacement function.
            /// </summary>
            public const string GetLatestPriceDataDescription = "[Obsolete] Returns the latest price data for the specified Symbol and Field\r\nNote - It is recommended to use GetLatestPrice function to return the latest price data";

            public const string GetPriceDataName = "GetPriceData";

            public const string GetPriceDataDescription = "[Obsolete] Returns the price data for the specified Symbol, Field and Date\r\nNote - It is recommended to use GetPrice function to return the price data";

            public const string GetPriceDataHistoryName = "GetPriceDataHistory";

            public const string GetPriceDataHistoryDescription = "[Obsolete] Returns price data history for the selected Symbol\r\nNote - It is recommended to use GetPriceHistory function to return price data history";

            public const string GetFieldsDataName = "GetFieldsData";

            public const string GetFieldsDataDescription = "[Obsolete] Returns all available fields for a given Symbol\r\nNote - It is recommended to use GetInstrumentFields function to return available fields";

            public const string GetReferenceDataName = "GetReferenceData";

            public const string GetReferenceDataDescription = "[Obsolete] Returns all Symbols and corresponding reference data that the user is authorised to access\r\nNote - It is recommended to use GetInstruments function to return reference data";
            #endregion
        }

        /// <summary>
        /// Name and Description pairs for the text shown as argument help in Excel's function
        /// wizard.
        /// </summary>
        public static class Parameters
        {
            public const string SymbolName = "Symbol";

            public const string SymbolDescription = "Melbedor symbol";

            public const string FieldName = "Field";

            public const string FieldDescription = "The price field e.g. Low, High. Use the GetInstrumentFields function to return all available fields for the specified symbol.";

            /// <summary>
            /// Unlike FieldName, this ends with a space, so appending a number gives names like
            /// "Field 1".
            /// </summary>
            public const string FieldsName = "Field ";

            public const string FieldsDescription = "By default the function displays all available fields. To change, input the required field names. (E.g. Field1 = Low, Field2 = High, Field 3= Currency)";

            public const string FieldsArrayName = "Fields";

            /// <summary>
            /// This parameter takes one argument holding a ';'-separated list, while FieldsName
            /// covers separate numbered arguments.
            /// </summary>
            public const string FieldsArrayDescription = "By default the function displays all available fields. To change, input the required field names separated by ';'. (E.g. Low;High;Currency)";

            public const string DateName = "Date";

            public const string DateDescription = "Date for the price";

            public const string StartDateName = "StartDate";

            public const string StartDateDescription = "By default, the prices are displayed from first available date. To change, input here the start of the historical price period";

            public const string EndDateName = "EndDate";

            public const string EndDateDescription = "By default the prices are displayed up to today. To change, input here the end of the historical price period";

            /// <summary>
            /// One parameter name is shared across functions. Each description below states a
            /// different default direction: vertical for instruments and prices, horizontal for
            /// fields, calculation types, currencies and units of measure.
            /// </summary>
            public const string VerticalHorizontalOrderName = "VerticalHorizontalOrder";

            public const string VerticalHorizontalOrderDescriptionInstruments = "By default symbols are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string VerticalHorizontalOrderDescriptionFields = "By default fields are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string VerticalHorizontalOrderDescriptionPrices = "By default dates are listed vertically. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string VerticalHorizontalOrderDescriptionCalculationTypes = "By default types are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string VerticalHorizontalOrderDescriptionCurrencies = "By default currencies are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string VerticalHorizontalOrderDescriptionUnitOfMeasures = "By default unit of measures are listed horizontally. Input \"H\" for horizontal order or \"V\" for vertical order";

            public const string AscendingDescendingName = "AscendingDescending";

            /// <summary>
            /// The default order is descending, which matches the DescendingOrder value in
            /// ParameterValues.
            /// </summary>
            public const string AscendingDescendingDescription = "By default prices are listed in descending chronological order. To change, input D for descending or A for ascending";

            public const string FilterName = "Filter";

            /// <summary>
            /// Blank returns everything; otherwise only the Description column is matched, using
            /// contains logic.
            /// </summary>
            public const string FilterDescription = "If the parameter is filled in, the function filters the “Description” column based on ‘contains’ logic. If the parameter is left blank, the function returns all available symbols and reference data.";

            public const string PriceCalculationTypeName = "PriceCalculationType";

            public const string PriceCalculationTypeDescriptionGetInstrumentFields = "By default, the function returns the instrument fields for the actual price. To change it, specify the price calculation type that you are looking for. GetPriceCalculationTypes function will return a list of available types.";

            public const string PriceCalculationTypeDescriptionGetLatestPrice = "Returns the latest price data for the specified Symbol, Field and Price Calculation Type. Use the GetPriceCalculationTypes function to return a list of available types to return average or actual prices.";

            public const string PriceCalculationTypeDescriptionGetPrice = "Returns the price data for the specified Symbol, Field, Date and Price Calculation Type. Use the GetPriceCalculationTypes function to return a list of available types to return average or actual prices.";

            public const string PriceCalculationTypeDescriptionGetPriceHistory = "Returns price history data for the specified Symbol, Field, Date(s) and Price Calculation Type. The GetPriceCalculationTypes function will return a list of available types to return average or actual prices.";

            public const string FillSettingName = "FillSetting";

            public const string FillSettingDescription = "Determines how the function fills the gaps between the data points. Choose from the following values: ValueOnly (default), CarryForward, Null";

            public const string TargetCurrencyName = "TargetCurrency";

            public const string TargetCurrencyDescription = "By default, the function returns the assessed currency. To convert it into a different currency, specify the 3 letter ISO currency code that you are looking for.";

            public const string TargetUnitOfMeasureName = "TargetUnitOfMeasure";

            public const string TargetUnitOfMeasureDescription = "By default, the function returns the assessed unit of measure. To convert it into a different unit of measure, specify the unit of measure that you are looking for.";

            public const string ForecastTypeName = "ForecastType";

            public const string ForecastTypeDescription = "If the forecast type is F24M, then the function displays the forecast plus history. If the symbol does not have a forecast only history prices will be returned.";

            public const string HidePreliminaryName = "HidePreliminary";

            public const string HidePreliminaryDescription = "If HidePreliminary is false then the function returns both preliminary and non-preliminary price points, if true only non-preliminary price points are returned.";

            public const string FieldReturnedName = "FieldReturned";

            /// <summary>
            /// This list is comma-separated, while FieldsArrayDescription uses ';'; the two
            /// parameters expect different separators.
            /// </summary>
            public const string FieldReturnedDescription = "Accepts a list of fields separated by a comma e.g. Mid,Date,...";
        }
        #endregion

        #region Rest API
        /// <summary>
        /// Server-side query parameter names and relative route paths with no leading slash;
        /// several differ from their Excel-facing names, e.g. StartDate is sent as "fromDate".
        /// </summary>
        public static class Rest
        {
            // Parameters
            public const string InstrumentSymbolsParameter = "symbols";

            /// <summary>
            /// "dates" takes a set of dates, while DateParameter further down carries a single one.
            /// </summary>
            public const string DatesParameter = "dates";

            public const string StartDateParameter = "fromDate";

            public const string EndDateParameter = "toDate";

            public const string DateParameter = "date";

            public const string CalendarTypeParameter = "calendarType";

            public const string CarryForwardParameter = "carryForward";

            public const string PriceCalculationTypeParameter = "priceCalculationType";
            
            public const string OptionalFieldsParameter = "fields";

            public const string TargetCurrencyParameter = "targetCurrency";

            public const string TargetUnitOfMeasureParameter = "targetUnitOfMeasure";

            public const string ReferencesTypesParameter = "types";

            public const string ForecastTypeParameter = "forecastType";

            public const string HidePreliminaryParameter = "hidePreliminary";

            public const string FieldReturnedParameter = "fieldReturned";

            public const string ExchangeParameter = "exchange";

            public const string CodeParameter = "code";

            public const string FieldParameter = "field";

            // Routes
            public const string ExchangeAverageRoute = "Reports/exchange-ave";
            
            public const string PricesRoute = "Prices";

            public const string HistoricalPriceByDateRoute = "Prices/history";

            public const string AvailableInstrumentsRoute = "Instruments";

            public const string ReferencesRoute = "References";
        }
        #endregion

        #region SystemInfo values
        /// <summary>
        /// Each Release threshold pairs with the String label of the same version, from 4.5 up to
        /// 4.7.1. A Release value of 394802 reaches Net462Release but not Net47Release, which
        /// matches the "4.6.2" label.
        /// </summary>
        public static class SystemInfoData
        {
            /// <summary>
            /// Display text for a 64-bit process or platform.
            /// </summary>
            public const string Version64Bit = "64 bit";

            public const int Net45Release = 378389;

            public const int Net451Release = 378675;

            public const int Net452Release = 379893;

            public const int Net46Release = 393273;

            public const int Net461Release = 394254;

            public const int Net462Release = 394802;
            public const int Net47Release = 460798;

            public const int Net471Release = 461308;

            public const string Net45String = "4.5";

            public const string Net451String = "4.5.1";

            public const string Net452String = "4.5.2";

            public const string Net46String = "4.6";

            public const string Net461String = "4.6.1";

            public const string Net462String = "4.6.2";

            public const string Net47String = "4.7";

            /// <summary>
            /// The top label says "or later" because every value at or above its threshold falls
            /// under it.
            /// </summary>
            public const string Net471String = "4.7.1 or later";

            /// <summary>
            /// Text for values below Net45Release, where no listed threshold is reached.
            /// </summary>
            public const string NoDetected = "No 4.5 or later version detected";
        }
        #endregion
    }
}
