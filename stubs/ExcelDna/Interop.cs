// Stand-in for Microsoft.Office.Interop.Excel (Excel's object model, not served): the members the
// add-in calls, over the in-memory workbook in ExcelDna.Integration.ExcelHost.
using System.Collections.Generic;
using ExcelDna.Integration;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlApplicationInternational
    {
        xlGeneralFormatName,
        xlYearCode,
        xlMonthCode,
        xlDayCode
    }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public class Workbook
    {
    }

    /// <summary>A cell, numbered from 1 as the object model does.</summary>
    public class Range
    {
        public int Row { get; internal set; }
        public int Column { get; internal set; }
    }

    public class Application
    {
        public XlCalculation Calculation
        {
            get => ExcelHost.CalculationManual ? XlCalculation.xlCalculationManual : XlCalculation.xlCalculationAutomatic;
            // Setting xlCalculationSemiautomatic reads back as automatic in this stub, unlike
            // Excel, which keeps the semiautomatic mode.
            set => ExcelHost.CalculationManual = value == XlCalculation.xlCalculationManual;
        }

        /// <summary>
        /// Fixed values in this stub, whatever the locale; Excel reports the system's regional
        /// settings here.
        /// </summary>
        public IReadOnlyDictionary<XlApplicationInternational, object> International { get; } = new Dictionary<XlApplicationInternational, object>
        {
            [XlApplicationInternational.xlGeneralFormatName] = "General",
            [XlApplicationInternational.xlYearCode] = "y",
            [XlApplicationInternational.xlMonthCode] = "m",
            [XlApplicationInternational.xlDayCode] = "d"
        };

        public Range ActiveCell
        {
            get
            {
                var cell = ExcelHost.ActiveCell;
                return cell == null ? null : new Range { Row = cell.RowFirst + 1, Column = cell.ColumnFirst + 1 };
            }
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        /// <summary>Calculates every formula of the workbook, whether or not it changed.</summary>
        public void CalculateFull() => ExcelHost.Calculate();

        internal void OnWorkbookOpen() => WorkbookOpen?.Invoke(new Workbook());
    }
}
