/*
 * Copies network settings from the application settings provider into process-wide .NET defaults
 * that later web requests pick up: the security protocol flags, a default proxy when a URL is set,
 * and proxy credentials when a user name is set.
 */
using static Mind.Tricks.Excel.Telemetry.Logging;
using System.Net;

namespace Mind.Tricks.Excel.Helpers
{
    static class ConfigurationHelper
    {
        internal static void ConfigureWebRequest()
        {
            int protocol = ApplicationContext.Current.SettingsProvider.SecurityProtocol;
            Logger.Trace($"Setting SecurityProtocol to { (SecurityProtocolType)protocol}");

            // set security protocol
            ServicePointManager.SecurityProtocol = (SecurityProtocolType)protocol;

            // set proxy url
            var proxyUrl = ApplicationContext.Current.SettingsProvider.ProxyUrl;
            if (!string.IsNullOrEmpty(proxyUrl))
            {
                Logger.Info("Setting proxy to " + proxyUrl);
                WebRequest.DefaultWebProxy = new WebProxy(proxyUrl);
            }

            // set proxy credentials
            var proxyUsername = ApplicationContext.Current.SettingsProvider.ProxyUsername;
            if (!string.IsNullOrEmpty(proxyUsername))
            {
                Logger.Info("Setting up proxy credentials for user " + proxyUsername);
                WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(proxyUsername,
                    ApplicationContext.Current.SettingsProvider.ProxyPassword,
                    ApplicationContext.Current.SettingsProvider.ProxyDomain);
            }
        }
    }
}
