/*
 * Batches number-format changes for Excel cells and writes value arrays into sheets. SetCellFormat
 * picks a format from a value's type and calls SetFormat. Inside a queued macro, SetFormat moves
 * the reference out of any pending list and, if CanSetFormat allows, into the list for its format
 * and sheet, then calls the debouncer. RunFormatSetter runs through that debouncer, drains the
 * shared dictionary and applies each format to all its cells in one selection. InsertIntoCells
 * sizes a target range from the array and hands it to the replaceable InsertValues delegate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Helpers;

namespace Mind.Tricks.Excel.Extensions
{
    /// <summary>
    /// Extends the Excel Reference type (COMReference) for UDF's
    /// </summary>
    internal static class ExcelReferenceExtensions
    {
        private const int DelayMilliseconds = 200;

        private const int DebounceMilliseconds = 1000;

        /// <summary>
        /// Pending cells, keyed by format text and sheet, waiting for RunFormatSetter to apply
        /// them.
        /// </summary>
        internal static ConcurrentDictionary<(string format, IntPtr sheetId), List<ExcelReference>> _formatDictionary = new();

        /// <summary>
        /// Takes RunFormatSetter as its work and a predicate that is true while any entry is still
        /// pending.
        /// </summary>
        internal static Debouncer _debouncer = new(RunFormatSetter, () => _formatDictionary.Any(), DelayMilliseconds, DebounceMilliseconds);

        private static Task RunFormatSetter()
        {
            // Keys is a snapshot, so entries added during the loop wait for a later run.
            foreach ((var format, var sheetId) in _formatDictionary.Keys)
            {
                // If another run already removed this key, it is skipped; removing before
                // formatting means each list is applied once.
                if (!_formatDictionary.TryRemove((format, sheetId), out var referenceList))
                {
                    continue;
                }

                // Empty lists appear when SetFormat only removes a cell, including the one it
                // stores under the default key when the cell was in no list.
                if (!referenceList.Any())
                {
                    continue;
                }

                // Builds one multi-area reference with an area per pending cell, so a single
                // format call covers them all; cells A1 and C3 give areas (0,0,0,0) and (2,2,2,2).
                var collatedReference = new ExcelReference(referenceList.Select(r => new[] { r.RowFirst, r.RowLast, r.ColumnFirst, r.ColumnLast }).ToArray(), sheetId);

                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    // Screen updating is turned off and the selection set to the batch, since the
                    // format-number command acts on the current selection.
                    using (new ExcelEchoOffHelper())
                    {
                        using (new ExcelSelectionHelper(collatedReference))
                        {
                            XlCall.TryExcel(XlCall.xlcFormatNumber, out _, format);
                        }
                    }
                });
            }

            // Nothing is awaited here; the formatting happens later in the queued macros.
            return Task.FromResult(false);
        }

        internal static void SetCellFormat(this ExcelReference cell,
                                           object anObject)
        {
            // Dates get the short date format, error values leave the format unchanged, and every
            // other value resets to General.
            switch (anObject)
            {
                case DateTime _:
                case DateTimeOffset _:
                    SetFormat(cell, CellFormatHelper.ShortDateFormat);
                    break;

                case ExcelError _:
                    return;

                default:
                    SetFormat(cell, CellFormatHelper.GeneralFormat);
                    break;
            }
        }

        internal static void SetFormat(this ExcelReference reference,
                                       string format)
        {
            ExcelAsyncUtil.QueueAsMacro(delegate
            {
                // Finds the first pending list, of any format, that already holds this cell, so a
                // later format replaces an earlier one; if none does, the key is the default
                // tuple.
                var formatKvp = _formatDictionary.FirstOrDefault(kvp => kvp.Value.Contains(reference));

                // Remove any references to reference cell
                // Lists are copied, never changed in place, since RunFormatSetter may be reading
                // one it has just taken out on the debouncer's thread.
                _formatDictionary.AddOrUpdate(formatKvp.Key, new List<ExcelReference>(), (key, references) =>
                {
                    references = new List<ExcelReference>(references);
                    references.Remove(reference);
                    return references;
                });

                // Single cells whose current format is not one this code sets are left as the user
                // formatted them.
                if (!CanSetFormat(reference))
                {
                    return;
                }

                _formatDictionary.AddOrUpdate((format, reference.SheetId), new List<ExcelReference> { reference }, (key, references) =>
                {
                    references = new List<ExcelReference>(references);
                    references.Add(reference);
                    return references;
                });

                // Each new entry calls the debouncer again.
                _debouncer.Debounce();
            });
        }

        /// <summary>
        /// Settable, so the write can be replaced; an array with no rows or columns yields inverted
        /// bounds and is ignored.
        /// </summary>
        internal static Action<int, int, int, int, IntPtr, object[,]> InsertValues { get; set; } = (rowFirst, rowLast, columnFirst, columnLast, sheetId, values) =>
            {
                if (rowLast < rowFirst || columnLast < columnFirst)
                {
                    return;
                }

                var reference = new ExcelReference(rowFirst, rowLast, columnFirst, columnLast, sheetId);

                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    reference.SetValue(values);
                });
            };

        internal static void InsertIntoCells(this ExcelReference caller,
                                             object[,] values,
                                             int row,
                                             int column)
        {
            // A 3-by-2 array at row 5, column 1 spans rows 5 to 7 and columns 1 to 2; a null
            // caller passes IntPtr.Zero as the sheet.
            InsertValues(row, row + values.GetLength(0) - 1, column, column + values.GetLength(1) - 1, caller?.SheetId ?? IntPtr.Zero, values);
        }

        internal static bool CanSetFormat(ExcelReference referenceToCheck)
        {
            // Only single cells are checked; multi-cell ranges always return true.
            if (referenceToCheck.ColumnFirst == referenceToCheck.ColumnLast
                && referenceToCheck.RowFirst == referenceToCheck.RowLast)
            {
                // GET.CELL type 7 returns the cell's number format text; this runs inside the
                // macro queued by SetFormat.
                var result = XlCall.TryExcel(XlCall.xlfGetCell, out var currentFormat, new object[] { 7, referenceToCheck });

                if (result != XlCall.XlReturn.XlReturnSuccess)
                {
                    return false;
                }

                var format = currentFormat.ToString();

                if (!string.Equals(format, CellFormatHelper.GeneralFormat, StringComparison.InvariantCultureIgnoreCase)
                    && !string.Equals(format, CellFormatHelper.ShortDateFormat, StringComparison.InvariantCultureIgnoreCase)
                    && !string.Equals(format, CellFormatHelper.ForecastDateFormat, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
