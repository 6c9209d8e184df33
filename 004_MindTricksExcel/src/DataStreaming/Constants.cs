/*
 * Holds the shared header-name strings used by the data streaming code.
 */
namespace Mind.Tricks.Excel.DataStreaming
{
    internal static class Constants
    {
        internal const string ExcelUdfHeader = "Melbedor-Metadata-Excel-Udf";
        internal const string CorrelationIdHeader = "Melbedor-Metadata-DiagnosticContextId";
    }
}
