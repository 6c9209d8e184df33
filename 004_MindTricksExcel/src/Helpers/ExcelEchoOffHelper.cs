/*
 * Turns screen updating off with ECHO(false) for a using scope; Dispose restores the value saved
 * from GET.WORKSPACE beforehand.
 */
using ExcelDna.Integration;
using System;

namespace Mind.Tricks.Excel.Helpers
{
    public class ExcelEchoOffHelper : XlCall, IDisposable
    {
        private readonly object _oldEcho;
        public ExcelEchoOffHelper()
        {
            _oldEcho = Excel(xlfGetWorkspace, 40);
            Excel(xlcEcho, false);
        }

        public void Dispose() => Excel(xlcEcho, _oldEcho);
    }
}
