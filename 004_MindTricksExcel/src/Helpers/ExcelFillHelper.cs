/*
 * Turns per-symbol price history and forecast data into tables and writes them into Excel cells
 * beside an ExcelReference. Date or period keys come from GetSortedDates, GetSortedForecastDates
 * or the consolidation-key methods. The Fill methods map each key to a list of view models, one
 * position per symbol, and pad with empty models so the positions line up. ReorderRows sorts those
 * rows, and BuildHeaders and InsertHeaders produce the header line. The InsertValues methods copy
 * rows into an object[,] from GetTableData, format cells, replace ExcelError values and write
 * once, while ExecuteWithLoopProtection skips a job while its key sits in MemoryCache.Default.
 */
using ExcelDna.Integration;
using Mind.Tricks.Excel.Extensions;
using Mind.Tricks.Excel.Functions.PriceFunctions;
using Mind.Tricks.Excel.Models.Cache;
using Mind.Tricks.Excel.Models.Requests;
using Mind.Tricks.Excel.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;

namespace Mind.Tricks.Excel.Helpers
{
    /// <summary>
    /// Holds no fields. The only shared state it touches is MemoryCache.Default in
    /// ExecuteWithLoopProtection, besides the worksheet cells that the Insert methods format and
    /// write.
    /// </summary>
    internal static class ExcelFillHelper
    {
        /// <summary>
        /// Runs job at most once while cacheLoopProtectingKey stays in MemoryCache.Default. The
        /// first call stores the key and runs the job, and a later call with the same key returns
        /// without doing anything until the cache entry is gone. Because the key is stored before
        /// job runs, an exception thrown by job leaves the key in place, so the job is skipped on
        /// later calls until the entry leaves the cache. Different keys guard independently.
        /// </summary>
        internal static void ExecuteWithLoopProtection(Action job, string cacheLoopProtectingKey)
        {
            bool IsValidCall() => !MemoryCache.Default.Contains(cacheLoopProtectingKey);

            if (IsValidCall())
            {
                // The key is stored before the job runs, so a recalculation set off by the job's
                // own cell writes finds it and returns. LoopProtectionTime is passed to AddToCache
                // as its lifetime setting.
                MemoryCache.Default.AddToCache(cacheLoopProtectingKey, new object(), CommonValues.LoopProtectionTime);
                // The job runs synchronously on the calling thread, after the key is already in
                // the cache.
                job();
            }
        }

        /// <summary>
        /// Writes the header names as one line of cells. With the default shift of 1, Vertical puts
        /// them in the reference's own row starting one column to its right, and Horizontal puts
        /// them in the reference's own column starting one row below. Example: for a reference at
        /// row 5, column 2 (zero-based) and three fields, Vertical fills row 5, columns 3 to 5.
        /// </summary>
        internal static void InsertHeaders(ExcelReference excelReference, ReadOnlySpan<string> fields, Direction direction, int shift = 1)
        {
            var tableData = GetTableData(excelReference, direction, 1, fields.Length, shift);

            int index = 0;
            // The array is 1 by n or n by 1, so this row-major walk visits exactly fields.Length
            // cells and index takes each field in order without running past the end of the span.
            for (var i = 0; i < tableData.Values.GetLength(0); i++)
            {
                for (var j = 0; j < tableData.Values.GetLength(1); j++)
                {
                    tableData.Values[i, j] = fields[index++];
                }
            }

            // Writes the filled block with its top-left corner at tableData.Row and
            // tableData.Column, the coordinates GetTableData already shifted.
            excelReference.InsertIntoCells(tableData.Values, tableData.Row, tableData.Column);
        }

        /// <summary>
        /// Allocates the value block and works out its top-left sheet coordinate. Vertical keeps
        /// rows by columns, adding shiftRows to the row and shiftColumns to the column. Horizontal
        /// transposes the array to columns by rows and also swaps the shifts, adding shiftColumns
        /// to the row and shiftRows to the column. A null reference starts from row 0, column 0.
        /// Example: the InsertValues methods pass shiftColumns 0 and shiftRows 1, so Vertical data
        /// starts one row below the reference and Horizontal data one column to its right, leaving
        /// the reference's own row or column free.
        /// </summary>
        private static TableData GetTableData(ExcelReference excelReference, Direction direction, int rows, int columns, int shiftColumns = 1, int shiftRows = 0)
        {
            /*
             *   2 symbols, 3 columns, 4 rows
             * 
             *       V            H
             *  _____________     _____
             * |_|_|_|_|_|_|     |_|_|_|
             * |_|_|_|_|_|_|     |_|_|_|
             * |_|_|_|_|_|_|  ,  |_|_|_|
             *                   |_|_|_|
             *                   |_|_|_|
             *                   |_|_|_|
            */
            if (direction == Direction.Vertical)
            {
                // Vertical: records are sheet rows and fields are sheet columns.
                return new TableData
                {
                    Values = new object[rows, columns],
                    Row = (excelReference?.RowFirst ?? 0) + shiftRows,
                    Column = (excelReference?.ColumnFirst ?? 0) + shiftColumns
                };
            }
            else
            {
                // Transposed case: each record becomes a sheet column, so the array's first
                // dimension is the field index.
                return new TableData
                {
                    Values = new object[columns, rows],
                    Row = (excelReference?.RowFirst ?? 0) + shiftColumns,
                    Column = (excelReference?.ColumnFirst ?? 0) + shiftRows
                };
            }
        }

        /// <summary>
        /// Writes one record per item of values, with propertyNames fixing the field order. Whole
        /// field lines get a number format first, then every value goes into the array and the
        /// array is written in one block. An empty collection returns before any format is set, so
        /// the sheet is left as it was.
        /// </summary>
        internal static void InsertValues<T>(ExcelReference excelReference, ReadOnlySpan<string> propertyNames, ICollection<T> values, Direction direction)
        {
            var fieldsCount = propertyNames.Length;
            var rowsCount = values.Count;
            if (rowsCount == 0)
                return;

            // A shift of one row (Vertical) or one column (Horizontal) keeps the data clear of the
            // reference's own line.
            var tableData = GetTableData(excelReference, direction, rowsCount, fieldsCount, 0, 1);

            // Public properties of T. A name in propertyNames with no case-insensitive match gets
            // no format set, but it is still read through GetPropertyValue when the values are
            // copied.
            var properties = typeof(T).GetProperties();
            for (var i = 0; i < fieldsCount; i++)
            {
                ExcelReference column;
                if (direction == Direction.Vertical)
                {
                    // The format range spans exactly the cells this field will occupy: rows
                    // RowFirst+1 to RowFirst+rowsCount in column ColumnFirst+i. Example: with
                    // three items and a reference at row 0, column 0, field 2 covers rows 1 to 3
                    // of column 2.
                    column = new ExcelReference(excelReference.RowFirst + 1
                        , excelReference.RowFirst + rowsCount
                        , excelReference.ColumnFirst + i
                        , excelReference.ColumnFirst + i
                        , excelReference.SheetId);
                }
                else
                {
                    // Horizontal mirror: the field occupies sheet row RowFirst+i across columns
                    // ColumnFirst+1 to ColumnFirst+rowsCount.
                    column = new ExcelReference(excelReference.RowFirst + i
                        , excelReference.RowFirst + i
                        , excelReference.ColumnFirst + 1
                        , excelReference.ColumnFirst + rowsCount
                        , excelReference.SheetId);
                }

                var propertyName = propertyNames[i];
                var prop = properties.FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
                if (prop != null)
                {
                    var propType = prop.PropertyType;
                    // DateTimeOffset and its nullable form get the short date format. Every other
                    // type, strings included, gets the general format, applied before the values
                    // arrive.
                    var format = propType == typeof(DateTimeOffset) || propType == typeof(DateTimeOffset?) ? CellFormatHelper.ShortDateFormat : CellFormatHelper.GeneralFormat;
                    column.SetFormat(format);
                }
            }

            // calcRow is the record index in the collection's enumeration order, so the sheet
            // order is whatever order values yields.
            var calcRow = 0;
            foreach (var row in values)
            {
                for (var i = 0; i < fieldsCount; i++)
                {
                    // Indexing must match the array shape from GetTableData: [record, field] for
                    // Vertical and [field, record] for the transposed Horizontal block.
                    if (direction == Direction.Vertical)
                        tableData.Values[calcRow, i] = row.GetPropertyValue(propertyNames[i]);
                    else
                        tableData.Values[i, calcRow] = row.GetPropertyValue(propertyNames[i]);
                }

                calcRow++;
            }

            // Runs after every value is in place, so any value that is an ExcelError becomes
            // message text before the write.
            Validate(tableData.Values);

            excelReference.InsertIntoCells(tableData.Values, tableData.Row, tableData.Column);
        }

        /// <summary>
        /// Writes history and forecast rows as one table. Each dictionary entry becomes one table
        /// row, and its list holds one view model per symbol, which FillCells lays out as
        /// consecutive column groups. Formats are set cell by cell there because history and
        /// forecast dates use different formats. Order.Ascending puts history rows above forecast
        /// rows, and any other order puts forecast rows first.
        /// </summary>
        internal static void InsertValuesWithCellSpecificStyling<T>(ExcelReference excelReference,
            ReadOnlySpan<string> propertyNames,
            Dictionary<DateTime, List<T>> values,
            Dictionary<DateTime, List<T>> forecastValues,
            Direction direction,
            Order order)
        {
            var fieldsCount = propertyNames.Length;
            // The row count is the sum of both key sets, so a date present in both history and
            // forecast yields two table rows, one in each block. Zero rows returns before anything
            // is written.
            var rowsCount = values.Keys.Count() + forecastValues.Keys.Count();
            if (rowsCount == 0)
                return;

            // The width comes from the longest history or forecast list, so a request with forecast
            // days and no history days still has one.
            var maxElements = values.Values.Concat(forecastValues.Values).OrderByDescending(list => list.Count).FirstOrDefault().Count();
            // The allocated width is fieldsCount per list element. That is at least what FillCells
            // uses, because it drops Date and Period from every group after the first. Example:
            // with Date, Low and High and two symbols the width is 6, FillCells fills columns 0 to
            // 4, and column 5 stays null.
            var tableData = GetTableData(excelReference, direction, rowsCount, fieldsCount * maxElements, 0, 1);

            var properties = typeof(T).GetProperties();
            var calcRow = 0;

            // calcRow carries from the first FillCells call into the second, so the second block
            // starts on the row after the last row of the first.
            if (order == Order.Ascending)
            {
                calcRow = FillCells(values, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow);

                calcRow = FillCells(forecastValues, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow);
            }
            else
            {
                // For any order other than Ascending, forecast rows come first and history rows
                // follow beneath them.
                calcRow = FillCells(forecastValues, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow);

                calcRow = FillCells(values, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow);
            }

            // One pass replaces ExcelError values across both blocks before the single write.
            Validate(tableData.Values);

            excelReference.InsertIntoCells(tableData.Values, tableData.Row, tableData.Column);
        }

        // Enhanced version with duplicate symbol handling
        internal static void InsertValuesWithCellSpecificStylingAndDuplicates<T>(ExcelReference excelReference,
            ReadOnlySpan<string> propertyNames,
            Dictionary<DateTime, List<T>> values,
            Dictionary<DateTime, List<T>> forecastValues,
            Direction direction,
            Order order,
            List<SymbolInfo> symbolMapping)
        {
            // Variant of InsertValuesWithCellSpecificStyling whose column groups follow
            // symbolMapping rather than the longest list. Every mapping entry, duplicates
            // included, owns a group of fieldsCount columns, and FillCellsWithDuplicates reads the
            // list position that matches the mapping index. Example: symbols A, B, A with Date,
            // Low and High give 3 groups and a width of 9. Row order and the history/forecast
            // stacking rule match the non-duplicate version.
            var fieldsCount = propertyNames.Length;
            var rowsCount = values.Keys.Count() + forecastValues.Keys.Count();
            if (rowsCount == 0)
                return;

            var totalSymbols = symbolMapping.Count;
            var tableData = GetTableData(excelReference, direction, rowsCount, fieldsCount * totalSymbols, 0, 1);

            var properties = typeof(T).GetProperties();
            var calcRow = 0;

            if (order == Order.Ascending)
            {
                calcRow = FillCellsWithDuplicates(values, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow, symbolMapping);

                // The return value is not needed because no block follows; the total row count was
                // already fixed by rowsCount.
                FillCellsWithDuplicates(forecastValues, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow, symbolMapping);
            }
            else
            {
                calcRow = FillCellsWithDuplicates(forecastValues, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow, symbolMapping);

                FillCellsWithDuplicates(values, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, calcRow, symbolMapping);
            }

            Validate(tableData.Values);

            excelReference.InsertIntoCells(tableData.Values, tableData.Row, tableData.Column);
        }

        /// <summary>
        /// History-only variant with no forecast block. Rows come out in the dictionary's
        /// enumeration order starting at table row 0, and the width comes from the longest list, as
        /// in InsertValuesWithCellSpecificStyling.
        /// </summary>
        internal static void InsertValuesMultiplePrices<T>(ExcelReference excelReference,
            ReadOnlySpan<string> propertyNames,
            Dictionary<DateTime, List<T>> values,
            Direction direction)
        {
            var fieldsCount = propertyNames.Length;
            var rowsCount = values.Keys.Count();
            if (rowsCount == 0)
                return;

            // Because rowsCount is above zero, at least one list is stored, so FirstOrDefault
            // yields a list here.
            var maxElements = values.Values.OrderByDescending(list => list.Count).FirstOrDefault().Count();
            var tableData = GetTableData(excelReference, direction, rowsCount, fieldsCount * maxElements, 0, 1);

            var properties = typeof(T).GetProperties();

            FillCells(values, excelReference, fieldsCount, propertyNames, direction, rowsCount, properties, tableData, 0);

            Validate(tableData.Values);

            excelReference.InsertIntoCells(tableData.Values, tableData.Row, tableData.Column);
        }

        /// <summary>
        /// Copies each dictionary entry into one table row starting at calcRow, and returns the row
        /// index after the last one so calls can be chained to stack blocks. Within a row, list
        /// element k becomes column group k. Date and Period are written only for element 0, so
        /// later groups are narrower. Example with Date, Low and Mid in that order and three
        /// elements: skipFields is 1, the shifts are 0, 2 and 4, and the groups fill columns 0-2,
        /// 3-4 and 5-6. Each written cell also gets its format here.
        /// </summary>
        private static int FillCells<T>(Dictionary<DateTime, List<T>> values,
            ExcelReference excelReference,
            int columnsCount,
            ReadOnlySpan<string> propertyNames,
            Direction direction,
            int rowsCount,
            PropertyInfo[] properties,
            TableData tableData,
            int calcRow)
        {
            foreach (var dayRow in values.Values)
            {
                // True when more than one symbol shares the row. In that case the Period shown for
                // a history row is taken from the first element that has one, not from the current
                // element.
                var shouldAddSeparator = dayRow.Count() > 1;
                for (var multipleRowId = 0; multipleRowId < dayRow.Count(); multipleRowId++)
                {
                    // Counts the requested Date and Period entries by exact, case-sensitive match.
                    // The count is the same for every element and only sets how far each later
                    // group is shifted.
                    var skipFields = 0;
                    for (int i = 0; i < propertyNames.Length; i++)
                    {
                        if (propertyNames[i] == "Date" || propertyNames[i] == "Period")
                        {
                            skipFields++;
                        }
                    }

                    // Start column of group multipleRowId within the block: each later group needs
                    // room only for the non-date fields.
                    var calcRowShift = multipleRowId * (columnsCount - skipFields);
                    for (var i = 0; i < columnsCount; i++)
                    {
                        ExcelReference column;
                        if (direction == Direction.Vertical)
                        {
                            // A line covering this field's column across all rowsCount data rows;
                            // GetSpecificCellFromLine then picks the cell at calcRow. When
                            // rowsCount is 1 the line is a single cell and is treated as
                            // horizontal there, but index 0 still returns that same cell.
                            column = new ExcelReference(excelReference.RowFirst + 1
                            , excelReference.RowFirst + rowsCount
                            , excelReference.ColumnFirst + i + calcRowShift
                            , excelReference.ColumnFirst + i + calcRowShift
                            , excelReference.SheetId);
                        }
                        else
                        {
                            // Horizontal mirror: the field's sheet row spans the data columns
                            // ColumnFirst+1 to ColumnFirst+rowsCount, and calcRow picks the
                            // column.
                            column = new ExcelReference(excelReference.RowFirst + i + calcRowShift
                            , excelReference.RowFirst + i + calcRowShift
                            , excelReference.ColumnFirst + 1
                            , excelReference.ColumnFirst + rowsCount
                            , excelReference.SheetId);
                        }

                        var propertyName = propertyNames[i];
                        // The property lookup ignores case, while the Date and Period tests below
                        // compare exact text.
                        var foundProperty = properties.FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
                        // Forecast entries are recognised by their runtime type, because forecast
                        // and history view models share the same list type.
                        var isForecast = dayRow[multipleRowId] is ForecastPriceViewModel;
                        var isDateOrPeriod = propertyName == "Date" || propertyName == "Period";

                        if (foundProperty != null)
                        {
                            // Date and Period belong to the first group only. For later groups
                            // these fields are skipped entirely, so those cells get no format and
                            // no value.
                            if (!isDateOrPeriod || calcRowShift == 0)
                            {
                                var propType = foundProperty.PropertyType;

                                var specificCell = GetSpecificCellFromLine(column, calcRow);

                                // Date and Period columns get a date format even when their
                                // property is not a DateTimeOffset. Forecast cells use the
                                // forecast date format, so forecast and history dates can be
                                // formatted differently.
                                if (propType == typeof(DateTimeOffset) || propType == typeof(DateTimeOffset?) || isDateOrPeriod)
                                {
                                    specificCell.SetFormat(isForecast ? CellFormatHelper.ForecastDateFormat : CellFormatHelper.ShortDateFormat);
                                }
                                else
                                {
                                    specificCell.SetFormat(CellFormatHelper.GeneralFormat);
                                }

                                // In a forecast row the Period column shows the forecast's Date
                                // value instead of its Period property.
                                var val = propertyName == "Period" && isForecast ? dayRow[multipleRowId].GetPropertyValue("Date") : dayRow[multipleRowId].GetPropertyValue(propertyName);

                                // For a history row with several symbols, Period comes from the
                                // first element whose Period text is non-empty. A symbol with no
                                // period in the first group therefore still gets a label from
                                // another symbol; if none has one, the cell gets null.
                                if (shouldAddSeparator && propertyName == "Period" && !isForecast)
                                {
                                    var nonEmptyPeriod = dayRow.FirstOrDefault(row =>
                                    {
                                        var rowPeriodValue = row.GetPropertyValue("Period");
                                        return !string.IsNullOrEmpty(rowPeriodValue?.ToString());
                                    });
                                    val = nonEmptyPeriod?.GetPropertyValue("Period");
                                }

                                // Vertical stores [row, column within block]; Horizontal swaps the
                                // two to match the transposed array.
                                var row = direction == Direction.Vertical ? calcRow : calcRowShift + i;
                                var col = direction == Direction.Vertical ? (calcRowShift + i) : calcRow;
                                tableData.Values[row, col] = val;
                            }
                        }
                    }
                }

                // Advances once per dictionary entry, so an entry with an empty list still takes a
                // row and leaves it blank.
                calcRow++;
            }

            return calcRow;
        }

        /// <summary>
        /// Like FillCells, but the column groups come from symbolMapping. Group k reads dayRow[k],
        /// so each list must hold its elements in mapping order; FillPricesWithDuplicates and
        /// FillForecastPricesWithDuplicates produce that order by adding one element per mapping
        /// entry. Duplicate entries never show data: their cells in table row 0 hold a message, and
        /// every other cell in their group is null. Returns the next free row index, like
        /// FillCells.
        /// </summary>
        private static int FillCellsWithDuplicates<T>(Dictionary<DateTime, List<T>> values,
            ExcelReference excelReference,
            int columnsCount,
            ReadOnlySpan<string> propertyNames,
            Direction direction,
            int rowsCount,
            PropertyInfo[] properties,
            TableData tableData,
            int calcRow,
            List<SymbolInfo> symbolMapping)
        {
            // Process each date row
            foreach (var dayRow in values.Values)
            {
                // Handle each symbol mapping (duplicates get only an error message)
                for (var symbolIndex = 0; symbolIndex < symbolMapping.Count; symbolIndex++)
                {
                    var symbolInfo = symbolMapping[symbolIndex];

                    var skipFields = 0;
                    for (int i = 0; i < propertyNames.Length; i++)
                    {
                        if (propertyNames[i] == "Date" || propertyNames[i] == "Period")
                        {
                            skipFields++;
                        }
                    }
                    // The shift follows the mapping index. Example: with Date first and two other
                    // fields, mapping entry 2 has shift 4 and writes columns 5 and 6.
                    var calcRowShift = symbolIndex * (columnsCount - skipFields);

                    for (var i = 0; i < columnsCount; i++)
                    {
                        ExcelReference column;
                        if (direction == Direction.Vertical)
                        {
                            column = new ExcelReference(excelReference.RowFirst + 1
                            , excelReference.RowFirst + rowsCount
                            , excelReference.ColumnFirst + i + calcRowShift
                            , excelReference.ColumnFirst + i + calcRowShift
                            , excelReference.SheetId);
                        }
                        else
                        {
                            column = new ExcelReference(excelReference.RowFirst + i + calcRowShift
                            , excelReference.RowFirst + i + calcRowShift
                            , excelReference.ColumnFirst + 1
                            , excelReference.ColumnFirst + rowsCount
                            , excelReference.SheetId);
                        }

                        var propertyName = propertyNames[i];
                        var foundProperty = properties.FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
                        var isDateOrPeriod = propertyName == "Date" || propertyName == "Period";

                        if (foundProperty != null)
                        {
                            if (!isDateOrPeriod || calcRowShift == 0)
                            {
                                var propType = foundProperty.PropertyType;
                                var specificCell = GetSpecificCellFromLine(column, calcRow);

                                object val;

                                if (symbolInfo.IsDuplicate)
                                {
                                    // For duplicate symbols, populate the first cell with an error message
                                    if (calcRow == 0 && !isDateOrPeriod)
                                    {
                                        // calcRow is the table row, carried across the history and
                                        // forecast calls, so the message appears only in the block
                                        // written first. A second block starts above row 0, and
                                        // its duplicate cells stay null.
                                        val = "#N/A Duplicate symbol";
                                        specificCell.SetFormat(CellFormatHelper.GeneralFormat);
                                    }
                                    else
                                    {
                                        // Duplicate symbols have only the first cell populated with a message
                                        // because the request is symbol-based and cannot return the same
                                        // instrument data without distinct symbols
                                        val = null;
                                        specificCell.SetFormat(CellFormatHelper.GeneralFormat);
                                    }
                                }
                                else
                                {
                                    // For regular symbols, fill data normally
                                    if (symbolIndex < dayRow.Count)
                                    {
                                        // Reached only when the list has an element at this
                                        // mapping index. A shorter list sends the cell to the
                                        // empty branch, which writes null with the general format.
                                        var item = dayRow[symbolIndex];
                                        var isForecast = item is ForecastPriceViewModel;

                                        // Set format
                                        if (propType == typeof(DateTimeOffset) || propType == typeof(DateTimeOffset?) || isDateOrPeriod)
                                        {
                                            specificCell.SetFormat(isForecast ? CellFormatHelper.ForecastDateFormat : CellFormatHelper.ShortDateFormat);
                                        }
                                        else
                                        {
                                            specificCell.SetFormat(CellFormatHelper.GeneralFormat);
                                        }

                                        // Get the value
                                        val = propertyName == "Period" && isForecast ? item.GetPropertyValue("Date") : item.GetPropertyValue(propertyName);

                                        // Same period lookup as in FillCells, gated on the list
                                        // length. The search scans the whole list, including the
                                        // entries added for duplicates.
                                        if (dayRow.Count > 1 && propertyName == "Period" && !isForecast)
                                        {
                                            var nonEmptyPeriod = dayRow.FirstOrDefault(row =>
                                            {
                                                var rowPeriodValue = row.GetPropertyValue("Period");
                                                return !string.IsNullOrEmpty(rowPeriodValue?.ToString());
                                            });
                                            val = nonEmptyPeriod?.GetPropertyValue("Period");
                                        }
                                    }
                                    else
                                    {
                                        // No data available for this symbol/date combination
                                        val = null;
                                        specificCell.SetFormat(CellFormatHelper.GeneralFormat);
                                    }
                                }

                                var row = direction == Direction.Vertical ? calcRow : calcRowShift + i;
                                var col = direction == Direction.Vertical ? (calcRowShift + i) : calcRow;
                                tableData.Values[row, col] = val;
                            }
                        }
                    }
                }

                calcRow++;
            }

            return calcRow;
        }


        /// <summary>
        /// Extension used on the finished value block. It walks every cell in place and replaces
        /// each ExcelError with the text from CommonValues.Messages.Errors.Field, leaving all other
        /// values as they are.
        /// </summary>
        private static void Validate(this object[,] objects)
        {
            for (var i = 0; i < objects.GetLength(0); i++)
            {
                for (var j = 0; j < objects.GetLength(1); j++)
                {
                    if (objects[i, j] is ExcelError)
                    {
                        objects[i, j] = CommonValues.Messages.Errors.Field(string.Empty);
                    }
                }
            }
        }

        /// Gets a reference to a specific cell from a line(horizontal or vertical).
        /// The position of the cell in the line starting with 0.
        public static ExcelReference GetSpecificCellFromLine(ExcelReference line, int index)
        {
            // Picks one cell of a one-cell-wide line. The line counts as vertical when it spans
            // more than one row; otherwise index moves along its columns, so a single cell counts
            // as horizontal. Example: a line over rows 10 to 20 of column 3 with index 2 gives row
            // 12, column 3. Index is not compared with the line's length.
            int rowFirst, rowLast, columnFirst, columnLast;

            if (line.RowFirst != line.RowLast)
            {
                rowFirst = line.RowFirst + index;
                rowLast = rowFirst;
                columnFirst = line.ColumnFirst;
                columnLast = columnFirst;
            }
            else
            {
                rowFirst = line.RowFirst;
                rowLast = rowFirst;
                columnFirst = line.ColumnFirst + index;
                columnLast = columnFirst;
            }

            return new ExcelReference(rowFirst, rowLast, columnFirst, columnLast, line.SheetId);
        }

        /// <summary>
        /// Returns one SymbolInfo per input symbol, in the same order. The first occurrence of a
        /// symbol is not a duplicate, and each later occurrence with exactly equal text is. The
        /// HashSet uses the default string equality, which is ordinal and case-sensitive. Example:
        /// A, B, A, a gives false, false, true, false.
        /// </summary>
        public static List<SymbolInfo> CreateSymbolMapping(string[] symbols)
        {
            var symbolMapping = new List<SymbolInfo>();
            var seenSymbols = new HashSet<string>();

            foreach (var symbol in symbols)
            {
                var isDuplicate = seenSymbols.Contains(symbol);

                symbolMapping.Add(new SymbolInfo
                {
                    Symbol = symbol,
                    IsDuplicate = isDuplicate
                });

                if (!isDuplicate)
                {
                    seenSymbols.Add(symbol);
                }
            }

            return symbolMapping;
        }

        /// <summary>
        /// Row dates for the history block. For the weekly-average calculation with Period
        /// requested, in any letter case, the dates come straight from the data. Otherwise they
        /// come from GetSortedConsolidationKeys, and only keys that DateTime.TryParse accepts
        /// survive, so period labels that don't parse as dates produce no rows here.
        /// </summary>
        public static IEnumerable<DateTime> GetSortedDates(PriceHistoryWithForecastRequestParameters parameters, IDictionary<string, PriceHistoryDataWithForecast> dataCollection)
        {
            if (parameters.PriceCalculationType == CommonValues.PriceCalculationTypeWeeklyAverage && parameters.RequestedFields.HasPeriod())
            {
                // ValueOnly keeps only days that carry a price. Other settings take every entry of
                // DatesInDescOrder up to today's local date, so days without a price still get a
                // row and are filled with empty models later. Distinct merges dates shared by
                // several symbols.
                var dates = parameters.FillSetting == FillSetting.ValueOnly ?
                        dataCollection.SelectMany(x => x.Value.Prices).Select(p => p.Value.AssessmentDate.Date).Distinct()
                        : dataCollection.SelectMany(x => x.Value.DatesInDescOrder).Where(d => d <= DateTime.Now.Date).Distinct();
                if (parameters.Order != Order.Descending)
                {
                    // Sorted, since several symbols, or the Prices dictionary under ValueOnly, give
                    // dates in no set order.
                    return dates.OrderBy(d => d);
                }
                else
                {
                    return dates.OrderByDescending(d => d);
                }
            }

            // Each key is parsed twice, once to filter and once to convert. The order from the key
            // method is kept.
            return GetSortedConsolidationKeys(parameters, dataCollection).Where(k => DateTime.TryParse(k, out _)).Select(k => DateTime.Parse(k));
        }

        /// <summary>
        /// Forecast counterpart of GetSortedDates, with no cutoff at today and no ValueOnly branch:
        /// every ForecastPrices key of every symbol becomes a row date.
        /// </summary>
        public static IEnumerable<DateTime> GetSortedForecastDates(PriceHistoryWithForecastRequestParameters parameters, IDictionary<string, PriceHistoryDataWithForecast> dataCollection)
        {
            if (parameters.PriceCalculationType == CommonValues.PriceCalculationTypeWeeklyAverage && parameters.RequestedFields.HasPeriod())
            {
                // Get All Forecast Prices With Ordering
                var sortedForecastDates = dataCollection.SelectMany(x => x.Value.ForecastPrices.Keys).Distinct().OrderByDescending(x => x);

                // Flip Ordering If Ascending Is Desired
                if (parameters.Order != Order.Descending)
                {
                    // Reversing the descending sequence gives ascending order without a second
                    // sort.
                    return sortedForecastDates.Reverse();
                }
                else
                {
                    return sortedForecastDates;
                }
            }
            return GetSortedForecastConsolidationKeys(parameters, dataCollection).Where(k => DateTime.TryParse(k, out _)).Select(k => DateTime.Parse(k));
        }

        /// <summary>
        /// Adds one symbol's forecasts to forecastPriceRows and takes one symbol per call. In the
        /// date branch each date's list gets exactly one new element, real or empty, so the list
        /// position matches the call order. The period branch ignores forecastDatesSorted and
        /// builds its own year-month keys from this symbol alone. It then assigns whole lists,
        /// replacing whatever list was already stored under the same date.
        /// </summary>
        public static void FillForecastPrices(Dictionary<DateTime, List<PriceViewModel>> forecastPriceRows, IEnumerable<DateTime> forecastDatesSorted, PriceHistoryDataWithForecast data, PriceHistoryWithForecastRequestParameters parameters)
        {
            // Check if we need to consolidate by period (no date field AND period field exist together)
            var shouldConsolidateByPeriod = parameters.RequestedFields.Contains("Date") == false
                && parameters.RequestedFields.Contains("Period")
                && parameters.PriceCalculationType != CommonValues.PriceCalculationTypeWeeklyAverage;

            // The test is the same as ShouldConsolidateByPeriod: exact, case-sensitive field
            // names, and never true for the weekly-average calculation.
            if (shouldConsolidateByPeriod)
            {
                // Use consolidation: one row per period
                var periodRows = new Dictionary<string, List<PriceViewModel>>();
                // The single symbol is wrapped in a one-entry dictionary only to reuse the key
                // method, which reads the values and never the key text.
                var sortedKeys = GetSortedForecastConsolidationKeys(parameters, new Dictionary<string, PriceHistoryDataWithForecast> { { "temp", data } });

                FillForecastPricesWithConsolidation(periodRows, sortedKeys, data, parameters);

                // Remove periods with no data and convert to dictionary with DateTime keys
                var filteredPeriods = RemoveEmptyPeriods(periodRows, parameters.RequestedFields);
                // filteredPeriods holds only the periods where a requested Low, Mid or High value
                // exists.
                foreach (var kvp in filteredPeriods)
                {
                    // Keys here are year-month strings, so ParsePeriodToDate turns, for example,
                    // 2025-07 into the first day of that month.
                    var dateKey = ParsePeriodToDate(kvp.Key);
                    forecastPriceRows[dateKey] = kvp.Value;
                }
            }
            else
            {
                // Normal forecast date-based logic
                foreach (var date in forecastDatesSorted)
                {
                    // Creating the list only when it is missing lets later calls for other symbols
                    // append to the same row.
                    if (!forecastPriceRows.ContainsKey(date))
                    {
                        forecastPriceRows[date] = new List<PriceViewModel>();
                    }

                    var row = forecastPriceRows[date];
                    if (data.ForecastPrices.TryGetValue(date, out var forecastPrice))
                    {
                        row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                    }
                    else
                    {
                        // Add empty forecast price to maintain alignment
                        row.Add(new ForecastPriceViewModel(date));
                    }
                }
            }
        }

        /// <summary>
        /// Fills forecasts for the whole collection in one call, keeping each list position equal
        /// to the symbolMapping index. For every date, each mapping entry adds exactly one element,
        /// an empty one for a duplicate or for a symbol absent from dataCollection.
        /// FillCellsWithDuplicates depends on this alignment when it reads dayRow[symbolIndex].
        /// </summary>
        public static void FillForecastPricesWithDuplicates(Dictionary<DateTime, List<PriceViewModel>> forecastPriceRows,
            IEnumerable<DateTime> forecastDatesSorted, IDictionary<string, PriceHistoryDataWithForecast> dataCollection,
            PriceHistoryWithForecastRequestParameters parameters, List<SymbolInfo> symbolMapping)
        {
            // Check if we need to consolidate by period (no date field AND period field exist together)
            var shouldConsolidateByPeriod = parameters.RequestedFields.Contains("Date") == false
                && parameters.RequestedFields.Contains("Period")
                && parameters.PriceCalculationType != CommonValues.PriceCalculationTypeWeeklyAverage;

            if (shouldConsolidateByPeriod)
            {
                // Use consolidation: one row per period
                var periodRows = new Dictionary<string, List<PriceViewModel>>();
                // Keys come from all symbols together, so every symbol's list covers the same set
                // of periods.
                var sortedKeys = GetSortedForecastConsolidationKeys(parameters, dataCollection);

                FillForecastPricesWithDuplicatesAndConsolidation(periodRows, sortedKeys, dataCollection, parameters, symbolMapping);

                // Remove periods with no data and convert to dictionary with DateTime keys
                var filteredPeriods = RemoveEmptyPeriods(periodRows, parameters.RequestedFields);
                foreach (var kvp in filteredPeriods)
                {
                    var dateKey = ParsePeriodToDate(kvp.Key);
                    forecastPriceRows[dateKey] = kvp.Value;
                }
            }
            else
            {
                // Normal forecast date-based logic with duplicate handling
                foreach (var date in forecastDatesSorted)
                {
                    if (!forecastPriceRows.ContainsKey(date))
                    {
                        forecastPriceRows[date] = new List<PriceViewModel>();
                    }

                    var row = forecastPriceRows[date];

                    // Fill data for each symbol (duplicates get an empty entry)
                    foreach (var symbolInfo in symbolMapping)
                    {
                        if (symbolInfo.IsDuplicate)
                        {
                            // Add empty forecast price for duplicate symbols to maintain consistent column alignment
                            row.Add(new ForecastPriceViewModel(date));
                        }
                        else if (dataCollection.ContainsKey(symbolInfo.Symbol))
                        {
                            // dataCollection is looked up by symbol text; a symbol with no entry
                            // takes the placeholder branch instead.
                            var data = dataCollection[symbolInfo.Symbol];
                            if (data.ForecastPrices.TryGetValue(date, out var forecastPrice))
                            {
                                row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                            }
                            else
                            {
                                // Add empty forecast price to maintain alignment
                                row.Add(new ForecastPriceViewModel(date));
                            }
                        }
                        else
                        {
                            // Add empty forecast price to maintain alignment
                            row.Add(new ForecastPriceViewModel(date));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// History counterpart of FillForecastPrices, one symbol per call. The period branch keys
        /// rows by AssessmentPeriod labels, turns each label back into a date and, like the
        /// forecast version, assigns whole lists. The date branch appends one PriceViewModel per
        /// date, an empty one where this symbol has no price for that date.
        /// </summary>
        public static void FillPrices(Dictionary<DateTime, List<PriceViewModel>> priceRows, IEnumerable<DateTime> datesSorted, PriceHistoryDataWithForecast data, PriceHistoryWithForecastRequestParameters parameters)
        {
            // Check if we need to consolidate by period (no date field AND period field exist together)
            var shouldConsolidateByPeriod = parameters.RequestedFields.Contains("Date") == false
                && parameters.RequestedFields.Contains("Period")
                && parameters.PriceCalculationType != CommonValues.PriceCalculationTypeWeeklyAverage;

            if (shouldConsolidateByPeriod)
            {
                // Use consolidation: one row per period
                var periodRows = new Dictionary<string, List<PriceViewModel>>();
                // As in FillForecastPrices, the wrapper key is never read.
                var sortedKeys = GetSortedConsolidationKeys(parameters, new Dictionary<string, PriceHistoryDataWithForecast> { { "temp", data } });

                FillPricesWithConsolidation(periodRows, sortedKeys, data, parameters);

                // Remove periods with no data and convert to dictionary with DateTime keys
                var filteredPeriods = RemoveEmptyPeriods(periodRows, parameters.RequestedFields);
                foreach (var kvp in filteredPeriods)
                {
                    // For date-based keys assume return sorted by date
                    if (DateTime.TryParse(kvp.Key, out var dateFromDate))
                    {
                        priceRows[dateFromDate] = kvp.Value;
                    }
                    else
                    {
                        // For period-based keys parse back to date
                        var dateFromPeriod = ParsePeriodToDate(kvp.Key);
                        priceRows[dateFromPeriod] = kvp.Value;
                    }
                }
            }
            else
            {
                // Normal date-based logic
                foreach (var date in datesSorted)
                {
                    if (!priceRows.ContainsKey(date))
                    {
                        priceRows[date] = new List<PriceViewModel>();
                    }

                    var row = priceRows[date];
                    // The lookup needs exact DateTime equality with the Prices key, including any
                    // time part.
                    if (data.Prices.TryGetValue(date, out var price))
                    {
                        row.Add(new PriceViewModel(price, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                    }
                    else
                    {
                        // Add empty price to maintain alignment
                        row.Add(new PriceViewModel(date));
                    }
                }
            }
        }

        /// <summary>
        /// Fills history for the whole collection in one call, keeping each list position equal to
        /// the symbolMapping index, as FillForecastPricesWithDuplicates does. Duplicates and
        /// symbols missing from dataCollection get empty PriceViewModel entries dated for the row.
        /// </summary>
        public static void FillPricesWithDuplicates(Dictionary<DateTime, List<PriceViewModel>> priceRows,
            IEnumerable<DateTime> datesSorted, IDictionary<string, PriceHistoryDataWithForecast> dataCollection,
            PriceHistoryWithForecastRequestParameters parameters, List<SymbolInfo> symbolMapping)
        {
            // Check if we need to consolidate by period (no date field AND period field exist together)
            var shouldConsolidateByPeriod = parameters.RequestedFields.Contains("Date") == false
                && parameters.RequestedFields.Contains("Period")
                && parameters.PriceCalculationType != CommonValues.PriceCalculationTypeWeeklyAverage;

            if (shouldConsolidateByPeriod)
            {
                // Use consolidation: one row per period
                var periodRows = new Dictionary<string, List<PriceViewModel>>();
                // Period keys come from every symbol, with quarter gaps filled, so all lists share
                // the same rows.
                var sortedKeys = GetSortedConsolidationKeys(parameters, dataCollection);

                FillPricesWithDuplicatesAndConsolidation(periodRows, sortedKeys, dataCollection, parameters, symbolMapping);

                // Remove periods with no data and convert to dictionary with DateTime keys
                var filteredPeriods = RemoveEmptyPeriods(periodRows, parameters.RequestedFields);
                foreach (var kvp in filteredPeriods)
                {
                    // For date-based keys, assume return sorted by date
                    if (DateTime.TryParse(kvp.Key, out var dateFromDate))
                    {
                        priceRows[dateFromDate] = kvp.Value;
                    }
                    else
                    {
                        // For period-based keys, parse back to date
                        var dateFromPeriod = ParsePeriodToDate(kvp.Key);
                        priceRows[dateFromPeriod] = kvp.Value;
                    }
                }
            }
            else
            {
                // Normal date-based logic with duplicate handling
                foreach (var date in datesSorted)
                {
                    if (!priceRows.ContainsKey(date))
                    {
                        priceRows[date] = new List<PriceViewModel>();
                    }

                    var row = priceRows[date];

                    // Fill data for each symbol (duplicates get an empty entry)
                    foreach (var symbolInfo in symbolMapping)
                    {
                        if (symbolInfo.IsDuplicate)
                        {
                            // Add empty price for duplicate symbols to maintain column alignment
                            row.Add(new PriceViewModel(date));
                        }
                        else if (dataCollection.ContainsKey(symbolInfo.Symbol))
                        {
                            var data = dataCollection[symbolInfo.Symbol];
                            if (data.Prices.TryGetValue(date, out var price))
                            {
                                row.Add(new PriceViewModel(price, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                            }
                            else
                            {
                                // Add empty price to maintain alignment
                                row.Add(new PriceViewModel(date));
                            }
                        }
                        else
                        {
                            // Add empty price to maintain alignment
                            row.Add(new PriceViewModel(date));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary. The sort survives only as the insertion order of that
        /// dictionary, which is the order any later enumeration of its rows sees. Any order other
        /// than Descending sorts ascending.
        /// </summary>
        public static Dictionary<DateTime, List<PriceViewModel>> ReorderRows(Dictionary<DateTime, List<PriceViewModel>> rows, Order order)
        {
            if (order != Order.Descending)
            {
                return rows.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            else
            {
                return rows.OrderByDescending(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
        }

        /// <summary>
        /// String keys are compared as text with the default string comparer. Year-month keys such
        /// as 2024-11 and 2025-02 therefore sort chronologically, because their digits line up.
        /// </summary>
        public static Dictionary<string, List<PriceViewModel>> ReorderStringRows(Dictionary<string, List<PriceViewModel>> rows, Order order)
        {
            if (order != Order.Descending)
            {
                return rows.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            else
            {
                return rows.OrderByDescending(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
        }

        /// <summary>
        /// Builds the header line for FillCells' layout when the date fields come first: the
        /// requested Date and Period fields once, then the other fields repeated maxElements times.
        /// Example: Date, Low and High with two elements give Date, Low, High, Low, High. Each
        /// index in noDataIndexes replaces that symbol's group with the no-prices message.
        /// </summary>
        public static List<string> BuildHeaders(PriceHistoryWithForecastRequestParameters parameters, int maxElements, List<int> noDataIndexes)
        {
            var selectedFields = parameters.RequestedFields;
            var dateFields = selectedFields.Where(f => f == "Date" || f == "Period").ToList();
            var symbolsFields = selectedFields.Where(f => f != "Date" && f != "Period").ToList();
            var headers = new List<string>();

            // First add date fields
            headers.AddRange(dateFields);

            // Add symbol-specific columns
            for (var element = 0; element < maxElements; element++)
            {
                headers.AddRange(symbolsFields);
            }

            // Replace headers with error messages for symbols that had no data
            if (noDataIndexes.Any())
            {
                var dateFieldsCount = dateFields.Count;
                var symbolFieldsCount = symbolsFields.Count;

                // A symbol's group starts after the date fields. Example: with Date and Period
                // plus two symbol fields, symbol 1 starts at 2 + 1 × 2 = 4, so headers 4 and 5 are
                // replaced. The Count check ignores indexes past the last group.
                foreach (var symbolIndex in noDataIndexes)
                {
                    // Calculate the starting position for this symbol's data in the merged array
                    var symbolStartPosition = dateFieldsCount + (symbolIndex * symbolFieldsCount);

                    // Replace all headers for this symbol's data columns
                    for (var i = symbolStartPosition; i < symbolStartPosition + symbolFieldsCount && i < headers.Count; i++)
                    {
                        headers[i] = CommonValues.Messages.Errors.NoPricesForCalculationType(parameters.PriceCalculationType);
                    }
                }
            }

            return headers;
        }

        /// <summary>
        /// Like BuildHeaders, but with one group per symbolMapping entry, duplicates included,
        /// which matches the column groups of InsertValuesWithCellSpecificStylingAndDuplicates.
        /// noDataIndexes refers to mapping positions.
        /// </summary>
        public static List<string> BuildHeadersWithDuplicates(PriceHistoryWithForecastRequestParameters parameters, int maxElements, List<int> noDataIndexes, List<SymbolInfo> symbolMapping)
        {
            var selectedFields = parameters.RequestedFields;
            var dateFields = selectedFields.Where(f => f == "Date" || f == "Period").ToList();
            var symbolsFields = selectedFields.Where(f => f != "Date" && f != "Period").ToList();
            var headers = new List<string>();

            // Add date fields first
            headers.AddRange(dateFields);

            // For each symbol in the mapping (including duplicates), add the fields
            for (int i = 0; i < symbolMapping.Count; i++)
            {
                foreach (var field in symbolsFields)
                {
                    // Check if no data was found for this symbol
                    if (noDataIndexes.Contains(i))
                    {
                        // Add error message for each field
                        headers.Add(CommonValues.Messages.Errors.NoPricesForCalculationType(parameters.PriceCalculationType));
                    }
                    else
                    {
                        headers.Add(field);
                    }
                }
            }

            return headers;
        }

        #region Period and Date Consolidation Logic

        /// <summary>
        /// Determines if we should consolidate by period (only when the period field is requested without the date field and priceCalculationType is not WeeklyAverage)
        /// </summary>
        private static bool ShouldConsolidateByPeriod(string[] requestedFields, string priceCalculationType)
        {
            // LINQ Contains on the array uses exact, case-sensitive string equality, unlike
            // HasDate and HasPeriod, which ignore case. Example: Period and Mid with a non-weekly
            // calculation give true, while adding Date, or writing period in lower case, gives
            // false.
            var hasDate = requestedFields.Contains("Date");
            var hasPeriod = requestedFields.Contains("Period");
            return !hasDate && hasPeriod && priceCalculationType != CommonValues.PriceCalculationTypeWeeklyAverage;
        }

        /// <summary>
        /// Gets the consolidation key for a price item based on whether we're consolidating by period or date
        /// </summary>
        private static string GetConsolidationKey<T>(T priceItem, bool consolidateByPeriod)
        {
            // Date keys use the same yyyy-MM-dd text that GetSortedConsolidationKeys produces. A
            // Date value of any other type, or a null Period, yields an empty string.
            if (consolidateByPeriod)
            {
                // Use period value for consolidation
                return priceItem.GetPropertyValue("Period")?.ToString() ?? string.Empty;
            }
            else
            {
                // Use date for normal logic
                var dateValue = priceItem.GetPropertyValue("Date");
                if (dateValue is DateTime dateTime)
                {
                    return dateTime.ToString("yyyy-MM-dd");
                }
                if (dateValue is DateTimeOffset dateTimeOffset)
                {
                    return dateTimeOffset.Date.ToString("yyyy-MM-dd");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets sorted consolidation keys (periods or dates) from the data collection
        /// </summary>
        public static IEnumerable<string> GetSortedConsolidationKeys(PriceHistoryWithForecastRequestParameters parameters,
            IDictionary<string, PriceHistoryDataWithForecast> dataCollection)
        {
            // Period mode collects the distinct non-empty AssessmentPeriod labels across all
            // symbols, widens quarterly labels to whole years and sorts them as text. Date mode
            // selects dates exactly as GetSortedDates does and formats them as yyyy-MM-dd. That
            // format sorts the same way as text, and the fill methods parse it back.
            if (ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType))
            {
                var periods = new HashSet<string>();
                foreach (var data in dataCollection.Values)
                {
                    foreach (var price in data.Prices.Values)
                    {
                        var period = price.AssessmentPeriod;
                        if (!string.IsNullOrEmpty(period))
                        {
                            periods.Add(period);
                        }
                    }
                }
                //Generate full quarterly span if any quarterly periods exist
                if (periods.Any() && periods.First().StartsWith("Q"))
                {
                    // Entered when the one element the set yields first starts with Q.
                    // GenerateQuarterlyPeriods then takes years only from labels shaped like Q1
                    // 2024.
                    periods = GenerateQuarterlyPeriods(periods, parameters);
                }
                if (parameters.Order != Order.Descending)
                    return periods.OrderBy(p => p);
                return periods.OrderByDescending(p => p);
            }
            else
            {
                // Today's date comes from local time through DateTime.Now, so whether today's row
                // appears depends on the machine's clock and time zone.
                var dates = parameters.FillSetting == FillSetting.ValueOnly ?
                    dataCollection.SelectMany(x => x.Value.Prices).Select(p => p.Value.AssessmentDate.Date).Distinct()
                    : dataCollection.SelectMany(x => x.Value.DatesInDescOrder).Where(d => d <= DateTime.Now.Date).Distinct();

                IEnumerable<DateTime> processed;
                if (parameters.Order != Order.Descending)
                {
                    processed = dates.OrderBy(d => d);
                }
                else
                {
                    processed = dates.OrderByDescending(d => d);
                }
                return processed.Select(d => d.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Gets sorted consolidation keys for forecast data
        /// </summary>
        public static IEnumerable<string> GetSortedForecastConsolidationKeys(PriceHistoryWithForecastRequestParameters parameters,
            IDictionary<string, PriceHistoryDataWithForecast> dataCollection)
        {
            // Period mode groups forecasts by the year and month of their Date. Several forecasts
            // in one month share a key, and the fill methods take the first match.
            if (ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType))
            {
                var periods = new HashSet<string>();
                foreach (var data in dataCollection.Values)
                {
                    foreach (var forecast in data.ForecastPrices.Values)
                    {
                        var period = forecast.Date.ToString("yyyy-MM");
                        periods.Add(period);
                    }
                }

                if (parameters.Order != Order.Descending)
                    return periods.OrderBy(p => p);
                return periods.OrderByDescending(p => p);
            }
            else
            {
                // Date logic for forecasts
                var sortedForecastDates = dataCollection.SelectMany(x => x.Value.ForecastPrices.Keys).Distinct().OrderByDescending(x => x);
                IEnumerable<DateTime> processed;
                if (parameters.Order != Order.Descending)
                {
                    processed = sortedForecastDates.Reverse();
                }
                else
                {
                    processed = sortedForecastDates;
                }
                // Formatted as yyyy-MM-dd to share the key format with the history date keys.
                return processed.Select(d => d.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Fills prices using consolidation keys instead of dates
        /// </summary>
        public static void FillPricesWithConsolidation(Dictionary<string, List<PriceViewModel>> priceRows,
            IEnumerable<string> consolidationKeysSorted, PriceHistoryDataWithForecast data,
            PriceHistoryWithForecastRequestParameters parameters)
        {
            // Appends one entry per key to this symbol's lists. In period mode a missing price
            // still yields an empty model whose Period is set to the key, so the label can be
            // shown. In date mode a key that fails DateTime.TryParse adds nothing to its list,
            // though the list itself is still created.
            var consolidateByPeriod = ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType);

            foreach (var key in consolidationKeysSorted)
            {
                if (!priceRows.ContainsKey(key))
                {
                    priceRows[key] = new List<PriceViewModel>();
                }

                var row = priceRows[key];

                if (consolidateByPeriod)
                {
                    // Find price with matching period
                    var priceItem = data.Prices.Values.FirstOrDefault(p => p.AssessmentPeriod == key);
                    if (priceItem != null)
                    {
                        row.Add(new PriceViewModel(priceItem, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                    }
                    else
                    {
                        // Add empty price with period set
                        var emptyPrice = new PriceViewModel(ParsePeriodToDate(key));
                        emptyPrice.Period = key;
                        row.Add(emptyPrice);
                    }
                }
                else
                {
                    // Find price with matching date
                    if (DateTime.TryParse(key, out var date))
                    {
                        // The key parses back to midnight of that day, which the Prices key must
                        // equal exactly.
                        if (data.Prices.TryGetValue(date, out var price))
                        {
                            row.Add(new PriceViewModel(price, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                        }
                        else
                        {
                            // Add empty price to maintain alignment
                            row.Add(new PriceViewModel(date));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills forecast prices using consolidation keys instead of dates
        /// </summary>
        public static void FillForecastPricesWithConsolidation(Dictionary<string, List<PriceViewModel>> forecastPriceRows,
            IEnumerable<string> consolidationKeysSorted, PriceHistoryDataWithForecast data,
            PriceHistoryWithForecastRequestParameters parameters)
        {
            // Forecast counterpart of FillPricesWithConsolidation. In period mode a forecast
            // matches when its Date formatted as yyyy-MM equals the key, so any forecast dated in
            // July 2025 matches 2025-07.
            var consolidateByPeriod = ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType);

            foreach (var key in consolidationKeysSorted)
            {
                if (!forecastPriceRows.ContainsKey(key))
                {
                    forecastPriceRows[key] = new List<PriceViewModel>();
                }

                var row = forecastPriceRows[key];

                if (consolidateByPeriod)
                {
                    // Find forecast price with matching period (using year-month format)
                    var forecastPrice = data.ForecastPrices.Values.FirstOrDefault(fp => fp.Date.ToString("yyyy-MM") == key);
                    if (forecastPrice != null)
                    {
                        row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                    }
                    else
                    {
                        // Add empty forecast price with period set for formatting
                        var emptyForecast = new ForecastPriceViewModel(ParsePeriodToDate(key));
                        emptyForecast.Period = key;
                        row.Add(emptyForecast);
                    }
                }
                else
                {
                    // Date-based logic
                    if (DateTime.TryParse(key, out var date))
                    {
                        if (data.ForecastPrices.TryGetValue(date, out var forecastPrice))
                        {
                            row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                        }
                        else
                        {
                            // Add empty forecast price to maintain alignment
                            row.Add(new ForecastPriceViewModel(date));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills forecast prices with duplicates using consolidation keys
        /// </summary>
        public static void FillForecastPricesWithDuplicatesAndConsolidation(Dictionary<string, List<PriceViewModel>> forecastPriceRows,
            IEnumerable<string> consolidationKeysSorted, IDictionary<string, PriceHistoryDataWithForecast> dataCollection,
            PriceHistoryWithForecastRequestParameters parameters, List<SymbolInfo> symbolMapping)
        {
            // In period mode this appends exactly one entry per mapping element for each key,
            // keeping list positions aligned with symbolMapping. In date mode a key that fails
            // DateTime.TryParse gets no element for present, non-duplicate symbols but still gets
            // placeholders for the others. For a missing symbol with an unparsable date key, the
            // placeholder's date falls back to the current local time.
            var consolidateByPeriod = ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType);

            foreach (var key in consolidationKeysSorted)
            {
                if (!forecastPriceRows.ContainsKey(key))
                {
                    forecastPriceRows[key] = new List<PriceViewModel>();
                }

                var row = forecastPriceRows[key];

                // Fill data for each symbol (duplicates get an empty entry)
                foreach (var symbolInfo in symbolMapping)
                {
                    // The duplicate placeholder takes its date from ParsePeriodToDate in both
                    // modes; a yyyy-MM key becomes the first day of its month.
                    if (symbolInfo.IsDuplicate)
                    {
                        // Add empty forecast price for duplicate symbols with period set
                        var emptyForecast = new ForecastPriceViewModel(ParsePeriodToDate(key));
                        if (consolidateByPeriod)
                        {
                            emptyForecast.Period = key;
                        }
                        row.Add(emptyForecast);
                    }
                    else if (dataCollection.ContainsKey(symbolInfo.Symbol))
                    {
                        var data = dataCollection[symbolInfo.Symbol];

                        if (consolidateByPeriod)
                        {
                            // Find forecast price with matching period
                            var forecastPrice = data.ForecastPrices.Values.FirstOrDefault(fp => fp.Date.ToString("yyyy-MM") == key);
                            if (forecastPrice != null)
                            {
                                row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                            }
                            else
                            {
                                // Add empty forecast price with period set
                                var emptyForecast = new ForecastPriceViewModel(ParsePeriodToDate(key));
                                emptyForecast.Period = key;
                                row.Add(emptyForecast);
                            }
                        }
                        else
                        {
                            // Date-based logic
                            if (DateTime.TryParse(key, out var date))
                            {
                                if (data.ForecastPrices.TryGetValue(date, out var forecastPrice))
                                {
                                    row.Add(new ForecastPriceViewModel(forecastPrice, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                                }
                                else
                                {
                                    // Add empty forecast price to maintain alignment
                                    row.Add(new ForecastPriceViewModel(date));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Add empty forecast price to maintain alignment with period set
                        var emptyForecast = new ForecastPriceViewModel(consolidateByPeriod ? ParsePeriodToDate(key) : (DateTime.TryParse(key, out var parsedDate) ? parsedDate : DateTime.Now));
                        if (consolidateByPeriod)
                        {
                            emptyForecast.Period = key;
                        }
                        row.Add(emptyForecast);
                    }
                }
            }
        }

        /// <summary>
        /// Fills prices with duplicates using consolidation keys
        /// </summary>
        public static void FillPricesWithDuplicatesAndConsolidation(Dictionary<string, List<PriceViewModel>> priceRows,
            IEnumerable<string> consolidationKeysSorted, IDictionary<string, PriceHistoryDataWithForecast> dataCollection,
            PriceHistoryWithForecastRequestParameters parameters, List<SymbolInfo> symbolMapping)
        {
            // History version of the duplicate-aware consolidation fill. Placeholders for
            // duplicates and for symbols missing from dataCollection take the parsed key date, or
            // the current time when the key doesn't parse, and get the key as their Period in
            // period mode.
            var consolidateByPeriod = ShouldConsolidateByPeriod(parameters.RequestedFields, parameters.PriceCalculationType);

            foreach (var key in consolidationKeysSorted)
            {
                if (!priceRows.ContainsKey(key))
                {
                    priceRows[key] = new List<PriceViewModel>();
                }

                var row = priceRows[key];

                // Fill data for each symbol (duplicates get an empty entry)
                foreach (var symbolInfo in symbolMapping)
                {
                    if (symbolInfo.IsDuplicate)
                    {
                        // Add empty price for duplicate symbols with period set
                        var emptyPrice = new PriceViewModel(consolidateByPeriod ? ParsePeriodToDate(key) : (DateTime.TryParse(key, out var parsedDate) ? parsedDate : DateTime.Now));
                        if (consolidateByPeriod)
                        {
                            emptyPrice.Period = key;
                        }
                        row.Add(emptyPrice);
                    }
                    else if (dataCollection.ContainsKey(symbolInfo.Symbol))
                    {
                        var data = dataCollection[symbolInfo.Symbol];

                        if (consolidateByPeriod)
                        {
                            // Find price with matching period
                            var priceItem = data.Prices.Values.FirstOrDefault(p => p.AssessmentPeriod == key);
                            if (priceItem != null)
                            {
                                row.Add(new PriceViewModel(priceItem, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                            }
                            else
                            {
                                // Add empty price with period set
                                var emptyPrice = new PriceViewModel(ParsePeriodToDate(key));
                                emptyPrice.Period = key;
                                row.Add(emptyPrice);
                            }
                        }
                        else
                        {
                            // Date-based logic
                            if (DateTime.TryParse(key, out var date))
                            {
                                if (data.Prices.TryGetValue(date, out var price))
                                {
                                    row.Add(new PriceViewModel(price, data.Instrument, parameters.TargetCurrency, parameters.TargetUnitOfMeasure));
                                }
                                else
                                {
                                    // Add empty price to maintain alignment
                                    row.Add(new PriceViewModel(date));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Add empty price to maintain alignment with period set
                        var emptyPrice = new PriceViewModel(consolidateByPeriod ? ParsePeriodToDate(key) : (DateTime.TryParse(key, out var parsedDate) ? parsedDate : DateTime.Now));
                        if (consolidateByPeriod)
                        {
                            emptyPrice.Period = key;
                        }
                        row.Add(emptyPrice);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a full quarterly period range from the existing periods.
        /// Only applies to Quarterly periods (Q1, Q2, Q3, Q4), not to tonnes or other period types.
        /// </summary>
        private static HashSet<string> GenerateQuarterlyPeriods(HashSet<string> existingPeriods, PriceHistoryWithForecastRequestParameters parameters)
        {
            // Adds all four quarter labels for every year from the earliest to the latest year
            // found, keeping the existing labels. Example: Q3 2023 and Q1 2024 give years 2023 and
            // 2024, so the set holds Q1 to Q4 of both years, eight labels. Labels that don't match
            // the Qn yyyy shape stay in the set but add no years.
            if (!existingPeriods.Any())
                return existingPeriods;

            var allPeriods = new HashSet<string>(existingPeriods);

            // Only process quarterly periods (those starting with 'Q')
            var years = new List<int>();
            foreach (var period in existingPeriods)
            {
                // A label counts only with at least seven characters and, below, exactly two
                // space-separated parts whose second part is an integer year.
                if (period.StartsWith("Q") && period.Length >= 7) // "Q1 2024" = 7 chars
                {
                    var parts = period.Split(' ');
                    if (parts.Length == 2 && int.TryParse(parts[1], out var year))
                    {
                        years.Add(year);
                    }
                }
            }

            if (years.Any())
            {
                var minYear = years.Min();
                var maxYear = years.Max();

                // Fill spans for the years
                for (int year = minYear; year <= maxYear; year++)
                {
                    for (int quarter = 1; quarter <= 4; quarter++)
                    {
                        var quarterlyPeriod = $"Q{quarter} {year}";
                        allPeriods.Add(quarterlyPeriod);
                    }
                }
            }

            return allPeriods;
        }

        /// <summary>
        /// Parses a period string back to a DateTime. For quarterly periods (Q1, Q2, Q3, Q4), 
        /// returns the first date of that quarter. Otherwise tries the year-month and plain date formats.
        /// </summary>
        private static DateTime ParsePeriodToDate(string period)
        {
            // Null or empty text returns the current local time, which is also the final fallback
            // when nothing parses.
            if (string.IsNullOrEmpty(period))
                return DateTime.Now;

            // Handle quarterly periods (Q1, Q2, Q3, Q4)
            if (period.StartsWith("Q") && period.Contains(" "))
            {
                var parts = period.Split(' ');
                // Quarter path: needs a two-character first part and an integer year. A quarter
                // digit outside 1 to 4 gives a month outside 1 to 12, and the DateTime constructor
                // throws for that.
                if (parts.Length == 2 &&
                    parts[0].Length == 2 &&
                    int.TryParse(parts[0].Substring(1), out var quarter) &&
                    int.TryParse(parts[1], out var year))
                {
                    // Calculate the first date of the quarter
                    var startMonth = ((quarter - 1) * 3) + 1; // Q1=Jan(1), Q2=Apr(4), Q3=Jul(7), Q4=Oct(10)
                    return new DateTime(year, startMonth, 1);
                }
            }

            // Else try the year-month format
            if (DateTime.TryParse(period + "-01", out var parsedDate))
            {
                // Year-month text such as 2025-07 is tried here as 2025-07-01, the first day of
                // the month.
                return parsedDate;
            }

            // Else just try to parse
            if (DateTime.TryParse(period, out parsedDate))
            {
                return parsedDate;
            }

            return DateTime.Now; // Fallback
        }


        #endregion

        /// <summary>
        /// Returns true if the requested fields contain "Date"
        /// </summary>
        public static bool HasDate(this string[] requestedFields)
        {
            // Matching ignores case, and a null array gives false because the null-conditional
            // result is compared with true.
            return requestedFields?.Any(field => string.Equals(field, "date", StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// Checks if the requested fields contain "Period"
        /// </summary>
        public static bool HasPeriod(this string[] requestedFields)
        {
            // Same rule as HasDate, applied to the Period field.
            return requestedFields?.Any(field => string.Equals(field, "period", StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// Removes periods that have no valid data (Low, Mid, High all empty) from the period rows dictionary
        /// </summary>
        public static Dictionary<string, List<PriceViewModel>> RemoveEmptyPeriods(this Dictionary<string,
            List<PriceViewModel>> stringRows, string[] requestedFields)
        {
            // Field names are lowercased once so the checks below ignore case. A row is kept when
            // at least one requested field among Low, Mid and High has a non-null value in any of
            // its view models. If none of those three fields is requested, every row is dropped.
            // Example: with Period and Mid requested, a period is kept only when some symbol has a
            // Mid value there.
            var fieldSet = new HashSet<string>(requestedFields.Select(f => f.ToLowerInvariant()));
            // A new dictionary is returned and stringRows is not modified. Kept rows are added in
            // the input's enumeration order.
            var dict = new Dictionary<string, List<PriceViewModel>>();
            foreach (var kvp in stringRows)
            {
                var priceViewModels = kvp.Value;

                // In order to keep the row, any of the listed fields must be present
                bool keepRow = false;

                if (fieldSet.Contains("low") && priceViewModels.Any(r => r.Low != null))
                {
                    keepRow = true;
                }
                else if (fieldSet.Contains("mid") && priceViewModels.Any(r => r.Mid != null))
                {
                    keepRow = true;
                }
                else if (fieldSet.Contains("high") && priceViewModels.Any(r => r.High != null))
                {
                    keepRow = true;
                }

                if (keepRow)
                {
                    dict[kvp.Key] = priceViewModels;
                }
            }

            return dict;
        }

        /// <summary>
        /// Value block plus the sheet row and column of its top-left cell, built by GetTableData
        /// and handed to InsertIntoCells.
        /// </summary>
        private class TableData
        {
            public object[,] Values { get; set; }

            public int Row { get; set; }

            public int Column { get; set; }
        }
    }
}
