/*
 * Supplies the updater client with the app-cache API address and app id. Both are read from the
 * current settings provider on every access rather than cached.
 */
using Mind.Tricks.Excel.Updater;

namespace Mind.Tricks.Excel.Update
{
  public class UpdateConfig : IUpdateConfig
  {
    public string FusionAppCacheApiUri
    {
      get
      {
        return ApplicationContext.Current.SettingsProvider.AppCacheApiUrl;
      }
    }

    public string FusionAppCacheAppId
    {
      get
      {
        return ApplicationContext.Current.SettingsProvider.AppCacheAppId;
      }
    }
  }
}
