/*
 * Disposable scope: the constructor saves a GET.DOCUMENT result and sets OPTIONS.CALCULATION;
 * Dispose restores the saved value, so nested scopes must unwind in reverse order.
 */
using ExcelDna.Integration;
using System;

namespace Mind.Tricks.Excel.Helpers
{
    public class ExcelCalculationManualHelper : XlCall, IDisposable
    {
        private readonly object _oldCalculationMode;
        public ExcelCalculationManualHelper()
        {
            _oldCalculationMode = Excel(xlfGetDocument, 14);
            Excel(xlcOptionsCalculation, 3);
        }

        public void Dispose() => Excel(xlcOptionsCalculation, _oldCalculationMode);
    }
}
