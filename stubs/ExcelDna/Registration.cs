// Stand-in for Excel-DNA's ExcelDna.Registration and ExcelDna.Registration.Utils (not served):
// finds the [ExcelFunction] methods of the loaded add-ins, registers them with ExcelHost, and runs
// a function's task while its cell waits.
using System;
using System.Collections.Generic;
using System.IO;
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
            ExcelHost.AddInAssemblies.SelectMany(ExcelHost.LoadableTypes).SelectMany(Functions).ToList();

        /// <summary>
        /// The [ExcelFunction] methods of a type, leaving out those whose signature names types
        /// this machine cannot load.
        /// </summary>
        private static IEnumerable<ExcelFunctionRegistration> Functions(Type type)
        {
            var functions = new List<ExcelFunctionRegistration>();
            try
            {
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    try
                    {
                        var attribute = method.GetCustomAttribute<ExcelFunctionAttribute>();
                        if (attribute != null)
                        {
                            functions.Add(new ExcelFunctionRegistration(method, attribute));
                        }
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
            }
            catch (TypeLoadException)
            {
            }
            return functions;
        }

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
