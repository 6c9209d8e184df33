/*
 * Persists the last update-check result as XML in the add-in's application-data folder.
 * UpdateAction reads it to skip repeated checks and to restore the deprecation state across
 * sessions.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using static Mind.Tricks.Excel.Telemetry.Logging;

namespace Mind.Tricks.Excel.Update
{
  public static class UpdateCheckStore
  {
    private static readonly string s_updateCheckStoreDirectory = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CommonValues.ExcelAddinVendor,
      CommonValues.ExcelAddinName);

    private static readonly string s_updateCheckStoreFile = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CommonValues.ExcelAddinVendor,
      CommonValues.ExcelAddinName, CommonValues.UpdateCheckFileName);

    public static void StoreUpdateCheck(UpdateInfo lastUpdateInfo)
    {
      if (!Directory.Exists(s_updateCheckStoreDirectory))
        Directory.CreateDirectory(s_updateCheckStoreDirectory);

      TextWriter textWriter = null;
      try
      {
        var xmlSerializer = new XmlSerializer(typeof(UpdateInfo));
        // The file is overwritten, not appended to. Serialization errors propagate to the caller
        // after the writer is closed.
        textWriter = new StreamWriter(s_updateCheckStoreFile, false);
        xmlSerializer.Serialize(textWriter, lastUpdateInfo);
      }
      finally
      {
        textWriter?.Close();
      }
    }

    public static UpdateInfo RetrieveUpdateInfo()
    {
      TextReader textReader = null;
      try
      {
        var xmlSerializer = new XmlSerializer(typeof(UpdateInfo));
        textReader = new StreamReader(s_updateCheckStoreFile);

        return (UpdateInfo)xmlSerializer.Deserialize(textReader);
      }
      catch (Exception e)
      {
        // A missing file, unreadable XML, or a malformed version or time string all land here. The
        // default result, with a null Version and a MinValue time, makes callers treat the stored
        // check as absent.
        Logger.Error(e);
        return new UpdateInfo { Version = null, UpdateCheckTime = DateTimeOffset.MinValue, IsDeprecated = false };
      }
      finally
      {
        textReader?.Close();
      }
    }
  }
}
