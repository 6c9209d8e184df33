/*
 * Drives update checks and upgrades through the updater client. The static constructor reads the
 * check period from settings and restores IsDeprecated from the stored check, but only if that
 * check was recorded for the running version. The startup check is skipped while the stored check
 * is still within the period. Both check methods pass their results through ProcessResult, which
 * records a check only when an update is available, and both turn any exception into an error
 * result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.Updater;

namespace Mind.Tricks.Excel.Update
{
  public static class UpdateAction
  {
    private static readonly TimeSpan s_updateCheckPeriod;

    static UpdateAction()
    {
      s_updateCheckPeriod = TimeSpan.FromDays(ApplicationContext.Current.SettingsProvider.UpdateCheckPeriodDays);
      var lastUpdateInfo = UpdateCheckStore.RetrieveUpdateInfo();
      IsDeprecated = lastUpdateInfo.Version == CommonValues.About.ClientVersion && lastUpdateInfo.IsDeprecated;
    }

    public static bool IsDeprecated { get; private set; }

    public static UpdateResult StartupUpdateCheckAction()
    {
      var lastUpdateInfo = UpdateCheckStore.RetrieveUpdateInfo();
      // Example: with a 7-day period and a stored check 3 days old for this version, the check
      // time plus 7 days is still in the future, so null is returned and no request is made. A
      // missing store file gives a null Version and a MinValue time, so the check runs.
      if (lastUpdateInfo.Version == CommonValues.About.ClientVersion &&
          lastUpdateInfo.UpdateCheckTime.Add(s_updateCheckPeriod) > DateTimeOffset.Now)
        return null;

      return CheckUpdateAction();
    }

    public static UpdateResult CheckUpdateAction()
    {
      try
      {
        var config = new UpdateConfig();
        var updateClient = new UpdateClient(config);
        var updateResult = updateClient.GetLatestVersionInfo(CommonValues.About.ClientVersion.ToString());
        return ProcessResult(updateResult);
      }
      catch (Exception e)
      {
        Logger.Error(e);
        return new UpdateResult { IsError = true };
      }
    }

    public static async Task<UpdateResult> CheckUpdateActionAsync()
    {
      try
      {
        var config = new UpdateConfig();
        var updateClient = new UpdateClient(config);
        var updateResult = await updateClient.GetLatestVersionInfoAsync(CommonValues.About.ClientVersion.ToString());
        return ProcessResult(updateResult);
      }
      catch (Exception e)
      {
        Logger.Error(e);
        return new UpdateResult { IsError = true };
      }
    }

    public static async Task PerformUpgrade()
    {
      var config = new UpdateConfig();
      var updateClient = new UpdateClient(config);
      try
      {
        await updateClient.UpdateAsync(Logger);
      }
      catch (Exception)
      {
        MessageBox.Show(CommonValues.Messages.Errors.FileServer);
        // The caller shows its error state and keeps the window open.
        throw;
      }
    }

    private static UpdateResult ProcessResult(UpdateResult updateResult)
    {
      if (updateResult.UpdateAvailable)
      {
        // Deprecation follows the server's UpdateRequired flag and is stored, so the next start
        // restores it.
        IsDeprecated = updateResult.UpdateRequired;

        UpdateCheckStore.StoreUpdateCheck(new UpdateInfo
        {
          Version = CommonValues.About.ClientVersion,
          UpdateCheckTime = DateTimeOffset.Now,
          IsDeprecated = IsDeprecated
        });
      }

      return updateResult;
    }
  }
}
