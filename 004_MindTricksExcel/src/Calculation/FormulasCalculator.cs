/*
 * Holds a late-bound handle to the Excel application, taken once at construction, and asks it to
 * do a full recalculation of every open workbook.
 */
using static Mind.Tricks.Excel.Telemetry.Logging;
using ExcelDna.Integration;

namespace Mind.Tricks.Excel.Calculation
{
    public class FormulasCalculator
    {
        private readonly dynamic _excelApp;

        public FormulasCalculator()
        {
            _excelApp = ExcelDnaUtil.Application;
        }

        public void CalculateAllFormulasEverywhere()
        {
            _excelApp.CalculateFull();
        }
    }
}
