// Stand-in for Excel-DNA's ExcelDna.Integration (not served): the members the add-in calls,
// answered by the in-memory workbook in ExcelHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelDna.Integration
{
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string HelpTopic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Only four members here, numbered 0 to 3; in Excel-DNA the enum has more members, and their
    /// values are Excel's own error codes.
    /// </summary>
    public enum ExcelError
    {
        ExcelErrorValue,
        ExcelErrorName,
        ExcelErrorNA,
        ExcelErrorGettingData
    }

    /// <summary>An argument left out of the formula.</summary>
    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();
        private ExcelMissing() { }
    }

    /// <summary>An argument that refers to an empty cell.</summary>
    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();
        private ExcelEmpty() { }
    }

    /// <summary>A block of cells, or several, on one sheet; rows and columns count from 0.</summary>
    public class ExcelReference
    {
        internal int[][] Areas { get; }

        public int RowFirst => Areas[0][0];
        public int RowLast => Areas[0][1];
        public int ColumnFirst => Areas[0][2];
        public int ColumnLast => Areas[0][3];
        public IntPtr SheetId { get; }

        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast)
            : this(rowFirst, rowLast, columnFirst, columnLast, ExcelHost.ActiveSheet)
        {
        }

        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
            : this(new[] { new[] { rowFirst, rowLast, columnFirst, columnLast } }, sheetId)
        {
        }

        public ExcelReference(int[][] areas, IntPtr sheetId)
        {
            Areas = areas;
            SheetId = sheetId == IntPtr.Zero ? ExcelHost.ActiveSheet : sheetId;
        }

        /// <summary>Writes a value, or a two-dimensional array from the top left cell on.</summary>
        public bool SetValue(object value)
        {
            var area = Areas[0];
            if (value is Array array && array.Rank == 2)
            {
                for (var row = 0; row < array.GetLength(0) && area[0] + row <= area[1]; row++)
                {
                    for (var column = 0; column < array.GetLength(1) && area[2] + column <= area[3]; column++)
                    {
                        ExcelHost.Write(SheetId, area[0] + row, area[2] + column, array.GetValue(row, column));
                    }
                }
            }
            else
            {
                for (var row = area[0]; row <= area[1]; row++)
                {
                    for (var column = area[2]; column <= area[3]; column++)
                    {
                        ExcelHost.Write(SheetId, row, column, value);
                    }
                }
            }
            return true;
        }

        internal IEnumerable<(int row, int column)> Cells() =>
            Areas.SelectMany(a => Enumerable.Range(a[0], a[1] - a[0] + 1).SelectMany(r => Enumerable.Range(a[2], a[3] - a[2] + 1).Select(c => (r, c))));

        public override bool Equals(object obj) =>
            obj is ExcelReference other && other.SheetId == SheetId && other.Areas.Length == Areas.Length
            && other.Areas.Zip(Areas, (a, b) => a.SequenceEqual(b)).All(equal => equal);

        public override int GetHashCode() => (SheetId, RowFirst, RowLast, ColumnFirst, ColumnLast).GetHashCode();
    }

    /// <summary>The C API of the host: each number names a command or function.</summary>
    public class XlCall
    {
        public enum XlReturn
        {
            XlReturnSuccess,
            XlReturnFailed
        }

        /// <summary>
        /// These numbers belong to the stub and are not the function numbers of Excel's C API that
        /// Excel-DNA's XlCall constants hold.
        /// </summary>
        public const int xlfCaller = 1;
        public const int xlfGetCell = 2;
        public const int xlfGetDocument = 3;
        public const int xlfGetWorkspace = 4;
        public const int xlfSelection = 5;
        public const int xlfActiveCell = 6;
        public const int xlSheetNm = 7;
        public const int xlcFormatNumber = 8;
        public const int xlcWorkbookSelect = 9;
        public const int xlcSelect = 10;
        public const int xlcOptionsCalculation = 11;
        public const int xlcEcho = 12;
        public const int xlcMessage = 13;

        public static object Excel(int xlFunction, params object[] parameters) => ExcelHost.Call(xlFunction, parameters);

        public static XlReturn TryExcel(int xlFunction, out object result, params object[] parameters)
        {
            try
            {
                result = Excel(xlFunction, parameters);
                return XlReturn.XlReturnSuccess;
            }
            catch (InvalidOperationException)
            {
                result = ExcelError.ExcelErrorValue;
                return XlReturn.XlReturnFailed;
            }
        }
    }

    public static class ExcelDnaUtil
    {
        public static object Application => ExcelHost.Application;

        /// <summary>
        /// Fixed at 16.0 in this stub; Excel-DNA reports the version of the running Excel.
        /// </summary>
        public static double ExcelVersion => 16.0;

        /// <summary>
        /// Always false in this stub; Excel-DNA reports whether Excel's Function Arguments dialog
        /// is open.
        /// </summary>
        public static bool IsInFunctionWizard() => false;
    }

    public static class ExcelAsyncUtil
    {
        /// <summary>Runs the action on the host's thread once the current calculation pass is done.</summary>
        public static void QueueAsMacro(Action action) => ExcelHost.Macros.Enqueue(action);
    }
}
