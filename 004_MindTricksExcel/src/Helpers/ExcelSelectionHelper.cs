/*
 * Selects an Excel range, switching to its sheet, and on Dispose restores the earlier selection
 * and active cell on both that sheet and the previously active sheet. Use it in a using block.
 */
using System;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.Helpers
{
    public class ExcelSelectionHelper : XlCall, IDisposable
    {
        private readonly object _oldSelectionOnActiveSheet;
        private readonly object _oldActiveCellOnActiveSheet;
        private readonly object _oldSelectionOnRefSheet;
        private readonly object _oldActiveCellOnRefSheet;

        public ExcelSelectionHelper(ExcelReference refToSelect)
        {
            _oldSelectionOnActiveSheet = Excel(xlfSelection);
            _oldActiveCellOnActiveSheet = Excel(xlfActiveCell);
            var sheetName = (string) Excel(xlSheetNm, refToSelect);

            Excel(xlcWorkbookSelect, sheetName);

            _oldSelectionOnRefSheet = Excel(xlfSelection);
            _oldActiveCellOnRefSheet = Excel(xlfActiveCell);

            Excel(xlcSelect, refToSelect);
        }

        public void Dispose()
        {
            // Restoring runs in reverse: first the range's sheet while it is still active, then
            // the original sheet is reactivated by name and reselected.
            Excel(xlcSelect, _oldSelectionOnRefSheet, _oldActiveCellOnRefSheet);
            var sheetName = (string) Excel(xlSheetNm, _oldSelectionOnActiveSheet);
            Excel(xlcWorkbookSelect, sheetName);
            Excel(xlcSelect, _oldSelectionOnActiveSheet, _oldActiveCellOnActiveSheet);
        }
    }
}
