// Stand-in for Excel itself (a host program that cannot run here): one in-memory workbook whose
// cells hold values, formulas and number formats. It loads an add-in as Excel would, calculates
// formulas through the registered functions, runs queued macros after each calculation pass,
// answers the C API calls the add-in makes and presses the add-in's ribbon buttons.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Registration;
using Microsoft.Office.Interop.Excel;

namespace ExcelDna.Integration
{
    public static class ExcelHost
    {
        private class Cell
        {
            public object Value;
            public string Formula;
            public string NumberFormat = "General";
            public bool Dirty;
        }

        private class RibbonUI : IRibbonUI
        {
            public void Invalidate() => RibbonInvalidations++;
        }

        private class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
        }

        public const string WorkbookName = "Book1";

        private static readonly object Sync = new object();
        private static readonly Dictionary<(IntPtr Sheet, int Row, int Column), Cell> Cells = new Dictionary<(IntPtr, int, int), Cell>();
        private static readonly List<string> SheetNames = new List<string> { "Sheet1" };
        private static readonly List<IExcelAddIn> AddIns = new List<IExcelAddIn>();
        private static readonly List<(ExcelRibbon Ribbon, XElement Ui)> Ribbons = new List<(ExcelRibbon, XElement)>();
        private static ExcelReference _caller;
        private static bool _calculating;

        internal static readonly ConcurrentQueue<Action> Macros = new ConcurrentQueue<Action>();
        internal static readonly ConcurrentDictionary<string, (Task<object> Task, ExcelReference Caller)> Tasks = new ConcurrentDictionary<string, (Task<object>, ExcelReference)>();
        internal static readonly Dictionary<string, ExcelFunctionRegistration> Functions = new Dictionary<string, ExcelFunctionRegistration>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<Assembly> AddInAssemblies = new List<Assembly>();
        internal static ExcelReference Selection;
        internal static ExcelReference ActiveCell;

        public static Microsoft.Office.Interop.Excel.Application Application { get; } = new Microsoft.Office.Interop.Excel.Application();
        public static IntPtr ActiveSheet { get; private set; } = (IntPtr)1;
        public static bool CalculationManual { get; set; }
        public static bool ScreenUpdating { get; private set; } = true;
        public static string StatusBar { get; private set; }
        public static int RibbonInvalidations { get; private set; }

        /// <summary>How long the workbook must stay without work before a calculation ends.</summary>
        public static TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(1500);

        /// <summary>
        /// Loads an add-in as Excel does: AutoOpen of each add-in class, then its ribbons. False when
        /// an AutoOpen stopped at a library this machine cannot load, such as WPF.
        /// </summary>
        public static bool LoadAddIn(Assembly assembly)
        {
            var started = true;
            AddInAssemblies.Add(assembly);
            foreach (var type in LoadableTypes(assembly).Where(IsCreatable<IExcelAddIn>))
            {
                var addIn = (IExcelAddIn)Activator.CreateInstance(type);
                AddIns.Add(addIn);
                try
                {
                    addIn.AutoOpen();
                }
                catch (Exception e) when (IsMissingLibrary(e))
                {
                    started = false;
                }
            }
            foreach (var type in LoadableTypes(assembly).Where(IsCreatable<ExcelRibbon>))
            {
                var ribbon = (ExcelRibbon)Activator.CreateInstance(type);
                var ui = XElement.Parse(ribbon.GetCustomUI("Microsoft.Excel.Workbook"));
                Ribbons.Add((ribbon, ui));
                var onLoad = (string)ui.Attribute("onLoad");
                if (onLoad != null)
                {
                    type.GetMethod(onLoad).Invoke(ribbon, new object[] { new RibbonUI() });
                }
            }
            RunMacros();
            return started;
        }

        private static bool IsMissingLibrary(Exception e) => e is FileNotFoundException || e is TypeLoadException || e is BadImageFormatException;

        private static bool IsCreatable<T>(Type type)
        {
            try
            {
                return typeof(T).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>The types of an assembly that this machine can load.</summary>
        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static void CloseAddIns() => AddIns.ForEach(a => a.AutoClose());

        /// <summary>Opens the workbook: raises the workbook-open event and runs what it queued.</summary>
        public static void OpenWorkbook()
        {
            Application.OnWorkbookOpen();
            RunMacros();
        }

        public static void SetFormula(string address, string formula)
        {
            var (row, column) = Parse(address);
            lock (Sync)
            {
                var cell = GetCell(ActiveSheet, row, column);
                cell.Formula = formula;
                cell.Dirty = true;
            }
        }

        public static object GetValue(string address)
        {
            var (row, column) = Parse(address);
            lock (Sync)
            {
                return Cells.TryGetValue((ActiveSheet, row, column), out var cell) ? cell.Value : null;
            }
        }

        public static string GetFormat(string address)
        {
            var (row, column) = Parse(address);
            lock (Sync)
            {
                return Cells.TryGetValue((ActiveSheet, row, column), out var cell) ? cell.NumberFormat : "General";
            }
        }

        /// <summary>Every cell of the active sheet that holds a value, row by row.</summary>
        public static IEnumerable<(string Address, object Value)> UsedCells()
        {
            lock (Sync)
            {
                return Cells.Where(c => c.Key.Sheet == ActiveSheet && c.Value.Value != null)
                    .OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column)
                    .Select(c => (Address(c.Key.Row, c.Key.Column), c.Value.Value)).ToList();
            }
        }

        /// <summary>A value as a cell shows it.</summary>
        public static string Display(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                // Only #N/A, #GETTING_DATA and #NAME? are told apart here, and every other error
                // shows as #VALUE!; Excel shows #DIV/0!, #REF!, #NUM! and the rest by their own
                // names.
                case ExcelError error: return error == ExcelError.ExcelErrorNA ? "#N/A" : error == ExcelError.ExcelErrorGettingData ? "#GETTING_DATA" : error == ExcelError.ExcelErrorName ? "#NAME?" : "#VALUE!";
                // Dates show as yyyy-MM-dd whatever the cell's number format, unlike Excel, which
                // stores dates as serial numbers and shows them through the format.
                case DateTime date: return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case DateTimeOffset date: return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public static void MarkAllDirty()
        {
            lock (Sync)
            {
                foreach (var cell in Cells.Values.Where(c => c.Formula != null))
                {
                    cell.Dirty = true;
                }
            }
        }

        /// <summary>
        /// Calculates the formulas that wait, runs the queued macros, and goes on while a cell waits
        /// for its task, until the workbook has been quiet for QuietPeriod.
        /// </summary>
        public static void Calculate(bool full = true)
        {
            if (full)
            {
                MarkAllDirty();
            }
            if (_calculating)
            {
                return;
            }

            _calculating = true;
            try
            {
                // Unlike Excel, this host stops calculating after one minute, and any cell still
                // waiting for its task keeps the value it had.
                var deadline = DateTime.UtcNow.AddMinutes(1);
                DateTime? quietSince = null;
                while (DateTime.UtcNow < deadline)
                {
                    var done = Tasks.Where(t => t.Value.Task.IsCompleted).ToList();
                    lock (Sync)
                    {
                        done.ForEach(t => GetCell(t.Value.Caller.SheetId, t.Value.Caller.RowFirst, t.Value.Caller.ColumnFirst).Dirty = true);
                    }
                    CalculateDirtyCells();
                    done.ForEach(t => Tasks.TryRemove(t.Key, out _));
                    var ranMacros = RunMacros();

                    if (done.Any() || ranMacros || !Tasks.IsEmpty)
                    {
                        quietSince = null;
                    }
                    else if ((quietSince ?? (quietSince = DateTime.UtcNow)) < DateTime.UtcNow - QuietPeriod)
                    {
                        return;
                    }
                    Thread.Sleep(10);
                }
            }
            finally
            {
                _calculating = false;
            }
        }

        public static bool IsVisible(string controlId)
        {
            var (ribbon, control) = FindControl(controlId);
            var getVisible = (string)control.Attribute("getVisible");
            return getVisible == null
                ? (string)control.Attribute("visible") != "false"
                : (bool)ribbon.GetType().GetMethod(getVisible).Invoke(ribbon, new object[] { new RibbonControl { Id = controlId } });
        }

        /// <summary>
        /// Presses a ribbon button: calls its onAction callback. False when the callback needs a
        /// library this machine cannot load, such as WPF.
        /// </summary>
        public static bool PressButton(string controlId)
        {
            var (ribbon, control) = FindControl(controlId);
            try
            {
                ribbon.GetType().GetMethod((string)control.Attribute("onAction")).Invoke(ribbon, new object[] { new RibbonControl { Id = controlId } });
            }
            catch (TargetInvocationException e) when (IsMissingLibrary(e.InnerException))
            {
                return false;
            }
            RunMacros();
            return true;
        }

        internal static void Write(IntPtr sheet, int row, int column, object value)
        {
            lock (Sync)
            {
                var cell = GetCell(sheet, row, column);
                cell.Formula = null;
                cell.Value = value is ExcelEmpty || value is ExcelMissing ? null : ExcelValue(value);
            }
        }

        internal static object Call(int xlFunction, object[] parameters)
        {
            switch (xlFunction)
            {
                case XlCall.xlfCaller:
                    return _caller ?? throw new InvalidOperationException("Not called from a cell");
                case XlCall.xlfGetCell when Convert.ToInt32(parameters[0]) == 7 && parameters[1] is ExcelReference reference:
                    lock (Sync)
                    {
                        return GetCell(reference.SheetId, reference.RowFirst, reference.ColumnFirst).NumberFormat;
                    }
                case XlCall.xlfGetDocument when Convert.ToInt32(parameters[0]) == 14:
                    return CalculationManual ? 3.0 : 1.0;
                case XlCall.xlcOptionsCalculation:
                    CalculationManual = Convert.ToInt32(parameters[0]) == 3;
                    return true;
                case XlCall.xlfGetWorkspace when Convert.ToInt32(parameters[0]) == 40:
                    return ScreenUpdating;
                case XlCall.xlcEcho:
                    ScreenUpdating = (bool)parameters[0];
                    return true;
                case XlCall.xlfSelection:
                    return Selection ?? new ExcelReference(0, 0, 0, 0, ActiveSheet);
                case XlCall.xlfActiveCell:
                    return ActiveCell ?? new ExcelReference(0, 0, 0, 0, ActiveSheet);
                case XlCall.xlSheetNm when parameters[0] is ExcelReference reference:
                    return "[" + WorkbookName + "]" + SheetNames[(int)reference.SheetId - 1];
                case XlCall.xlcWorkbookSelect:
                    ActiveSheet = (IntPtr)(SheetNames.IndexOf(((string)parameters[0]).Substring(WorkbookName.Length + 2)) + 1);
                    return true;
                case XlCall.xlcSelect when parameters[0] is ExcelReference reference:
                    Selection = reference;
                    ActiveCell = parameters.Length > 1 && parameters[1] is ExcelReference active ? active : new ExcelReference(reference.RowFirst, reference.RowFirst, reference.ColumnFirst, reference.ColumnFirst, reference.SheetId);
                    return true;
                case XlCall.xlcFormatNumber:
                    lock (Sync)
                    {
                        foreach (var (row, column) in Selection.Cells())
                        {
                            GetCell(Selection.SheetId, row, column).NumberFormat = (string)parameters[0];
                        }
                    }
                    return true;
                case XlCall.xlcMessage:
                    StatusBar = (bool)parameters[0] ? (string)parameters[1] : null;
                    return true;
                default:
                    // Any other C API call throws here, whereas Excel answers it.
                    throw new InvalidOperationException("Not answered by this host: " + xlFunction);
            }
        }

        /// <summary>Excel keeps numbers as doubles.</summary>
        private static object ExcelValue(object value) => value is decimal number ? (double)number : value;

        /// <summary>
        /// Queued macros run only when this host calls this method: after loading, opening, each
        /// calculation pass and each button press. Excel runs them as soon as it is ready.
        /// </summary>
        private static bool RunMacros()
        {
            var ran = false;
            while (Macros.TryDequeue(out var macro))
            {
                macro();
                ran = true;
            }
            return ran;
        }

        /// <summary>
        /// Only cells marked dirty are recalculated. A cell whose formula reads a changed cell is
        /// not marked, unlike in Excel, which recalculates the cells that depend on a change.
        /// </summary>
        private static void CalculateDirtyCells()
        {
            List<KeyValuePair<(IntPtr Sheet, int Row, int Column), Cell>> dirty;
            lock (Sync)
            {
                dirty = Cells.Where(c => c.Value.Dirty && c.Value.Formula != null).ToList();
            }
            foreach (var entry in dirty)
            {
                entry.Value.Dirty = false;
                _caller = new ExcelReference(entry.Key.Row, entry.Key.Row, entry.Key.Column, entry.Key.Column, entry.Key.Sheet);
                try
                {
                    entry.Value.Value = ExcelValue(Evaluate(entry.Value.Formula));
                }
                finally
                {
                    _caller = null;
                }
            }
        }

        private static object Evaluate(string formula)
        {
            // Only a formula that is a single call of a registered function is evaluated here;
            // arithmetic, a constant or a name on its own gives #NAME?, where Excel would compute
            // it.
            var call = Regex.Match(formula, @"^=\s*([A-Za-z_][\w.]*)\s*\((.*)\)\s*$", RegexOptions.Singleline);
            if (!call.Success || !Functions.TryGetValue(call.Groups[1].Value, out var function))
            {
                return ExcelError.ExcelErrorName;
            }

            var arguments = new List<string>();
            var argument = new StringBuilder();
            var quoted = false;
            foreach (var character in call.Groups[2].Value)
            {
                quoted ^= character == '"';
                if (character == ',' && !quoted)
                {
                    arguments.Add(argument.ToString().Trim());
                    argument.Clear();
                }
                else
                {
                    argument.Append(character);
                }
            }
            if (arguments.Count > 0 || argument.ToString().Trim().Length > 0)
            {
                arguments.Add(argument.ToString().Trim());
            }

            var values = arguments.Select(ArgumentValue).ToList();
            var parameters = function.Method.GetParameters();
            var callValues = new object[parameters.Length];
            try
            {
                for (var i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].IsDefined(typeof(ParamArrayAttribute)))
                    {
                        var rest = values.Skip(i).Reverse().SkipWhile(v => v is ExcelMissing).Reverse().ToList();
                        var elementType = parameters[i].ParameterType.GetElementType();
                        var array = Array.CreateInstance(elementType, rest.Count);
                        for (var j = 0; j < rest.Count; j++)
                        {
                            array.SetValue(Coerce(rest[j], elementType), j);
                        }
                        callValues[i] = array;
                        break;
                    }
                    callValues[i] = Coerce(i < values.Count ? values[i] : ExcelMissing.Value, parameters[i].ParameterType);
                }
            }
            catch (FormatException)
            {
                return ExcelError.ExcelErrorValue;
            }

            try
            {
                return function.Method.Invoke(null, callValues);
            }
            catch (TargetInvocationException)
            {
                return ExcelError.ExcelErrorValue;
            }
        }

        private static object ArgumentValue(string text)
        {
            if (text.Length == 0)
            {
                return ExcelMissing.Value;
            }
            if (text.StartsWith("\""))
            {
                return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            }
            if (bool.TryParse(text, out var flag))
            {
                return flag;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }
            // An argument may refer only to one cell of the active sheet; ranges, sheet-qualified
            // references and nested function calls become #NAME?, where Excel would evaluate them.
            if (Regex.IsMatch(text, "^[A-Za-z]+[0-9]+$"))
            {
                return GetValue(text) ?? ExcelEmpty.Value;
            }
            return ExcelError.ExcelErrorName;
        }

        /// <summary>Turns an argument into the type of the parameter, as Excel-DNA does.</summary>
        private static object Coerce(object value, Type type)
        {
            var missing = value is ExcelMissing || value is ExcelEmpty;
            if (type == typeof(object))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return missing ? string.Empty : value is bool flag ? (flag ? "TRUE" : "FALSE") : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                return missing ? DateTime.FromOADate(0) : value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : DateTime.FromOADate(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return missing ? Activator.CreateInstance(type) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static Cell GetCell(IntPtr sheet, int row, int column)
        {
            if (!Cells.TryGetValue((sheet, row, column), out var cell))
            {
                Cells[(sheet, row, column)] = cell = new Cell();
            }
            return cell;
        }

        private static (ExcelRibbon Ribbon, XElement Control) FindControl(string controlId) =>
            Ribbons.SelectMany(r => r.Ui.Descendants().Where(e => (string)e.Attribute("id") == controlId).Select(e => (r.Ribbon, e))).First();

        private static (int Row, int Column) Parse(string address)
        {
            var match = Regex.Match(address.ToUpperInvariant(), "^([A-Z]+)([0-9]+)$");
            var column = match.Groups[1].Value.Aggregate(0, (total, letter) => total * 26 + letter - 'A' + 1);
            return (int.Parse(match.Groups[2].Value) - 1, column - 1);
        }

        private static string Address(int row, int column)
        {
            var letters = string.Empty;
            for (var number = column + 1; number > 0; number = (number - 1) / 26)
            {
                letters = (char)('A' + (number - 1) % 26) + letters;
            }
            return letters + (row + 1);
        }
    }
}
