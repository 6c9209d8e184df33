/*
 * Gives the add-in one shared NLog logger named ApplicationLogger, fetched on first use, plus JSON
 * settings for writing objects into log messages.
 */
using NLog;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.Telemetry
{
  internal static class Logging
  {
    public static Logger Logger
    {
      get
      {
        if (_logger == null)
          _logger = LogManager.GetLogger("ApplicationLogger");
        return _logger;
      }
    }

    private static Logger _logger;

    /// <summary>
    /// Output is indented, and reference loops are skipped instead of aborting serialization.
    /// </summary>
    public static JsonSerializerSettings LogSerializerSettings = new JsonSerializerSettings()
    {
      Formatting = Formatting.Indented,
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };
  }
}
