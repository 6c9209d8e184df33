using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace Tests.AddIn
{
    [Collection(nameof(StandIn))]
    public class AddInTests
    {
        [Fact]
        public void OpeningAWorkbookRecalculatesItUnlessCalculationIsManual()
        {
            ExcelHost.SetFormula("AG1", "=GetPrice(\"MB-CO-0005\",\"\",\"High\",\"2024-01-03\",\"\",\"\")");

            ExcelHost.Application.Calculation = XlCalculation.xlCalculationManual;
            ExcelHost.OpenWorkbook();
            Assert.Null(ExcelHost.GetValue("AG1"));

            ExcelHost.Application.Calculation = XlCalculation.xlCalculationAutomatic;
            ExcelHost.OpenWorkbook();
            Assert.Equal("15.15", StandIn.Show("AG1"));
        }
    }
}
