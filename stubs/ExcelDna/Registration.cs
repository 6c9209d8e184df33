// Stand-in for Excel-DNA's ExcelDna.Registration and ExcelDna.Registration.Utils (not served):
// finds the [ExcelFunction] methods of the loaded add-ins, registers them with ExcelHost, and runs
// a function's task while its cell waits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    public class ExcelFunctionRegistration
    {
        internal MethodInfo Method { get; }

        public ExcelFunctionAttribute FunctionAttribute { get; }

        internal ExcelFunctionRegistration(MethodInfo method, ExcelFunctionAttribute attribute)
        {
            Method = method;
            FunctionAttribute = attribute;
        }
    }

    public static class ExcelRegistration
    {
        public static IEnumerable<ExcelFunctionRegistration> GetExcelFunctions() =>
            ExcelHost.AddInAssemblies
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<ExcelFunctionAttribute>()))
                .Where(f => f.attribute != null)
                .Select(f => new ExcelFunctionRegistration(f.method, f.attribute))
                .ToList();

        public static void RegisterFunctions(this IEnumerable<ExcelFunctionRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                ExcelHost.Functions[registration.FunctionAttribute.Name ?? registration.Method.Name] = registration;
            }
        }
    }
}

namespace ExcelDna.Registration.Utils
{
    public static class AsyncTaskUtil
    {
        /// <summary>
        /// Answers #N/A while the task of this function and parameters runs; once it is done the
        /// calling cell is calculated again and gets the task's value.
        /// </summary>
        public static object RunTask<TResult>(string callerFunctionName, object callerParameters, Func<Task<TResult>> taskSource)
        {
            var key = callerFunctionName + "|" + callerParameters;
            if (!ExcelHost.Tasks.TryGetValue(key, out var running))
            {
                var task = taskSource();
                running = (task.ContinueWith(t => (object)t.Result), (ExcelReference)XlCall.Excel(XlCall.xlfCaller));
                ExcelHost.Tasks[key] = running;
            }

            if (!running.Task.IsCompleted)
            {
                return ExcelError.ExcelErrorNA;
            }

            ExcelHost.Tasks.TryRemove(key, out _);
            return running.Task.Status == TaskStatus.RanToCompletion ? running.Task.Result : ExcelError.ExcelErrorNA;
        }
    }
}
