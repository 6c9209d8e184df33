/*
 * Builds an Excel function that fetches price history and forecasts for one or more symbols and
 * writes them into the sheet from the calling cell. GetData asks the shared request queue for each
 * distinct symbol's prices, forecasts and calendar, then for its instrument. It shapes each
 * symbol's data through four abstract hooks that a subclass supplies. FillMacro turns that data
 * into date-keyed rows, reorders them, builds headers, and writes headers and values inside loop
 * protection tied to the caller. Requests naming more than one symbol use the duplicate-aware
 * helpers.
 */
using PririVo.Tricks.Api.Domain.Instruments;
using PririVo.Tricks.Api.Domain.Prices;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Functions.Validation;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Models.Cache;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal abstract class FunctionGetPriceHistoryWithForecastBase
        : ExcelMultipleFunctionBase<PriceHistoryWithForecastRequestParameters, PriceHistoryDataWithForecast>
    {
        /// <summary>
        /// Every API call made in GetData goes through this queue, which comes from the
        /// constructor.
        /// </summary>
        protected readonly ApiRequestQueue _requestQueue;

        public FunctionGetPriceHistoryWithForecastBase(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache)
        {
            _requestQueue = requestQueue;
        }



        protected override object FillMacro(ExcelReference caller, PriceHistoryWithForecastRequestParameters parameters,
            IDictionary<string, PriceHistoryDataWithForecast> dataCollection)
        {
            var inputSymbolCount = parameters.Symbols.Length;

            // This counts input entries, repeats included, so ["A","A"] takes the duplicate-aware
            // path even though GetData fetched only one symbol.
            bool hasSeveralSymbols = inputSymbolCount > 1;

            // The sorted history and forecast dates are computed once over all symbols' data, and
            // every symbol is filled against them.
            var sortedDates = ExcelFillHelper.GetSortedDates(parameters, dataCollection);
            var sortedForecastDates = ExcelFillHelper.GetSortedForecastDates(parameters, dataCollection);
            
            Dictionary<DateTime, List<PriceViewModel>> forecastPriceRows =
                new Dictionary<DateTime, List<PriceViewModel>>();
            Dictionary<DateTime, List<PriceViewModel>> priceRows = new Dictionary<DateTime, List<PriceViewModel>>();

            // These are the positions of symbols that have neither prices nor forecasts; the
            // header builders receive them.
            var symbolsWithoutPricesIndexes = new List<int>();

            // Use duplicates logic when more than one symbol is requested.
            if (hasSeveralSymbols)
            {
                // Create symbol mapping
                List<SymbolInfo> symbolMapping = ExcelFillHelper.CreateSymbolMapping(parameters.Symbols);

                // Fill with duplicate-aware logic
                ExcelFillHelper.FillForecastPricesWithDuplicates(forecastPriceRows, sortedForecastDates, dataCollection,
                    parameters, symbolMapping);
                ExcelFillHelper.FillPricesWithDuplicates(priceRows, sortedDates, dataCollection, parameters,
                    symbolMapping);

                // Create new arrays for symbols without prices.
                for (int i = 0; i < symbolMapping.Count; i++)
                {
                    var symbolInfo = symbolMapping[i];
                    // Only a symbol's non-duplicate entry is checked, and i is its position in the
                    // mapping. For example, ["A","B","A"] with B empty adds index 1 once.
                    if (!symbolInfo.IsDuplicate && dataCollection.ContainsKey(symbolInfo.Symbol))
                    {
                        var symbolData = dataCollection[symbolInfo.Symbol];
                        if (!symbolData.ForecastPrices.Any() && !symbolData.Prices.Any())
                        {
                            symbolsWithoutPricesIndexes.Add(i);
                        }
                    }
                }

                // Rows are reordered only after every symbol has been filled into them.
                priceRows = ExcelFillHelper.ReorderRows(priceRows, parameters.Order);
                forecastPriceRows = ExcelFillHelper.ReorderRows(forecastPriceRows, parameters.Order);

                // There is one header column for each input entry, so a repeated symbol gets its
                // own column.
                int headerColumnCount = symbolMapping.Count;
                List<string> headers = ExcelFillHelper.BuildHeadersWithDuplicates(
                    parameters,
                    headerColumnCount,
                    symbolsWithoutPricesIndexes,
                    symbolMapping
                );

                // Headers and values are written inside ExecuteWithLoopProtection under a key
                // built from the caller cell and the parameters.
                ExcelFillHelper.ExecuteWithLoopProtection(() =>
                {
                    // The first built header is not written, and the rest are inserted one
                    // position away from the caller.
                    ExcelFillHelper.InsertHeaders(caller, headers.Skip(1).ToArray(),
                        parameters.Direction, shift: 1);

                    // Use cell-specific styling with duplicate-aware parameters
                    ExcelFillHelper.InsertValuesWithCellSpecificStylingAndDuplicates(
                        caller,
                        parameters.RequestedFields,
                        priceRows,
                        forecastPriceRows,
                        parameters.Direction,
                        parameters.Order,
                        symbolMapping
                    );                   
                }, parameters.GetCellBoundUniqueKey(caller));
            }
            else
            {
                // With a single input symbol, dataCollection holds at most that one entry.
                foreach (var kvp in dataCollection)
                {
                    var symbol = kvp.Key;
                    var data = kvp.Value;

                    ExcelFillHelper.FillForecastPrices(forecastPriceRows, sortedForecastDates, data, parameters);
                    ExcelFillHelper.FillPrices(priceRows, sortedDates, data, parameters);


                    if (!data.ForecastPrices.Any() && !data.Prices.Any())
                    {
                        // IndexOf returns the first position or -1, and a symbol not found in the
                        // input is skipped.
                        var symbolIndex = Array.IndexOf(parameters.Symbols, symbol);
                        if (symbolIndex >= 0)
                        {
                            symbolsWithoutPricesIndexes.Add(symbolIndex);
                        }
                    }
                }

                priceRows = ExcelFillHelper.ReorderRows(priceRows, parameters.Order);
                forecastPriceRows = ExcelFillHelper.ReorderRows(forecastPriceRows, parameters.Order);

                // The column count is the widest history or forecast row, and it is zero if there
                // are no rows.
                int headerColumnCount = priceRows.Values.Concat(forecastPriceRows.Values).OrderByDescending(l => l.Count).FirstOrDefault()?.Count ?? 0;
                List<string> headers = ExcelFillHelper.BuildHeaders(
                    parameters,
                    headerColumnCount,
                    symbolsWithoutPricesIndexes);

                ExcelFillHelper.ExecuteWithLoopProtection(() =>
                {
                    ExcelFillHelper.InsertHeaders(caller, headers.Skip(1).ToArray(),
                    parameters.Direction, shift: 1);
                    ExcelFillHelper.InsertValuesWithCellSpecificStyling(caller, parameters.RequestedFields, priceRows,
                        forecastPriceRows, parameters.Direction, parameters.Order);
                }, parameters.GetCellBoundUniqueKey(caller));
            }
            // The first requested field is returned as the function's own result. Both default
            // field lists begin with "Date".
            return parameters.RequestedFields[0];
        }

        protected override async Task<(IDictionary<string, PriceHistoryDataWithForecast> data, object errorMessage)> GetData(
            PriceHistoryWithForecastRequestParameters parameters)
        {
            Dictionary<string, PriceHistoryDataWithForecast> data = new Dictionary<string, PriceHistoryDataWithForecast>();
            int noPricesErrorCount = 0;

            // Repeated symbols are fetched once, and FillMacro maps them back to their input
            // positions.
            string[] uniqueSymbols = parameters.Symbols.Distinct().ToArray();

            foreach (var symbol in uniqueSymbols)
            {
                // Each request is awaited before the next symbol starts, so symbols are fetched
                // one after another.
                var (apiPrices, forecastPrices, calendar, error) = await _requestQueue.AddPriceHistoryWithForecastRequestAsync(
                    FunctionName, symbol, parameters.StartDate, parameters.EndDate, parameters.RequestedFields, parameters.FillSetting,
                    parameters.PriceCalculationType, parameters.TargetCurrency, parameters.TargetUnitOfMeasure,
                    parameters.ForecastType, parameters.HidePreliminary, parameters.FieldReturned);
                
                if (error != null)
                {
                    // A "no prices for this calculation type" error does not stop the call. The
                    // symbol gets empty data, so FillMacro counts it as having no prices. The
                    // error is returned only when every unique symbol hit it: with 3 unique
                    // symbols, 2 such errors still return data, and 3 return the error.
                    if ((string)error == CommonValues.Messages.Errors.NoPricesForCalculationType(parameters.PriceCalculationType))
                    {
                        noPricesErrorCount++;
                        data[symbol] = new PriceHistoryDataWithForecast
                        {
                            DatesInDescOrder = new List<DateTime>(),
                            Instrument = new ApiInstrument { Symbol = symbol },
                            Prices = new Dictionary<DateTimeOffset, IApiPrice>(),
                            ForecastPrices = new Dictionary<DateTime, IApiForecastPrice>()
                        };
                        if (noPricesErrorCount >= uniqueSymbols.Length)
                            return (null, error);
                        continue;
                    }

                    // Any other error ends the whole call, and data already gathered for earlier
                    // symbols is dropped.
                    return (null, error);
                }

                // The instrument is requested only after the price request succeeds, and its error
                // also ends the call.
                var (instrument, instrumentError) = await _requestQueue.AddInstrumentRequest(symbol, FunctionName);
                if (instrumentError != null)
                {
                    return (null, instrumentError);
                }

                // The calendar dates are sorted newest first and passed through GetDates, then the
                // forecast dates are appended after them in the order GetForecastDates gives.
                data[symbol] = new PriceHistoryDataWithForecast
                {
                    DatesInDescOrder = GetDates(apiPrices, calendar.Dates.OrderByDescending(date => date).ToList(), parameters.FillSetting)
                                        .Concat(GetForecastDates(forecastPrices)).ToList(),
                    Instrument = instrument,
                    Prices = GetPriceData(apiPrices, parameters.FillSetting, parameters.HidePreliminary),
                    ForecastPrices = GetForecastPriceData(forecastPrices, parameters.FillSetting),
                };
            }
            return (data, null);
        }

        /// <summary>
        /// Subclasses supply these hooks to decide which prices, forecasts and dates each symbol
        /// keeps.
        /// </summary>
        protected abstract Dictionary<DateTimeOffset, IApiPrice> GetPriceData(List<IApiPrice> apiPrices, FillSetting settings, bool hidePreliminary);

        protected abstract Dictionary<DateTime, IApiForecastPrice> GetForecastPriceData(List<IApiForecastPrice> apiPrices, FillSetting settings);

        protected abstract List<DateTime> GetDates(List<IApiPrice> apiPrices, List<DateTime> dates, FillSetting settings);

        protected abstract List<DateTime> GetForecastDates(List<IApiForecastPrice> forecastPrices);
    }
    /// <summary>
    /// FillMacro reads one of these for each position in the mapping from
    /// ExcelFillHelper.CreateSymbolMapping. It checks IsDuplicate so that each symbol's data is
    /// tested only once.
    /// </summary>
    public class SymbolInfo
    {
        public string Symbol { get; set; }
        public bool IsDuplicate { get; set; }
    }
}
