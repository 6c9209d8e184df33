/*
 * Exposes the add-in's configuration, reading nearly every value from appSettings through
 * ConfigurationManager on each access, with no caching. The exception is UpdatesEnabled, which
 * reads a value from a per-user registry key. String properties return the raw entry, which is
 * null when the key is absent. Boolean properties and most integer properties parse with TryParse
 * and fall back to a fixed default. The Uri properties and the three int.Parse properties throw
 * when their entry is missing or malformed, so those entries must be configured.
 */
using System;
using System.Configuration;
using Microsoft.Win32;

namespace Mind.Tricks.Excel.Providers
{
    public class SettingsProvider : ISettingsProvider
    {
        private const string RegistryKeyPath = @"Software\Melbedor\Melbedor Excel Add-in";
        
        private const string ForceAutomaticRecalculateOnOpenKey = "ForceAutomaticRecalculateOnOpen";
        private const string AutomaticUpdatesEnabledKey = "AddIn.Updates.Enabled";
        private const string DownloadNewVersionUriKey = "AddIn.Updates.DownloadUri";
        
        private const string MindTricksUriKey = "Api.MindTricksApiUri";
        private const string AnalyticsUriKey = "Api.AnalyticsApiUri";
        private const string MarketDataUriKey = "Api.MarketDataApiUri";
        private const string LoginUriKey = "Auth.LoginUri";
        private const string AuthenticationUriKey = "Auth.AuthenticationUri";
        private const string ScopesKey = "Auth.Scopes";
        private const string ClientIdKey = "Auth.ClientId";
        private const string ClientSecretKey = "Auth.ClientSecret";
        private const string RedirectionUriKey = "Auth.RedirectionUri";
        private const string EndSessionUriKey = "Auth.EndSessionUri";
        private const string RevocationUriKey = "Auth.RevocationUri";
        
        private const string UpdateCheckPeriodDaysKey = "Fusion.AppCache.UpdateCheckPeriodDays";
        private const string AppCacheApiUrlKey = "Fusion.AppCache.ApiUri";
        private const string AppCacheAppIdKey = "Fusion.AppCache.AppId";
        
        private const string CacheExpirationKey = "AddIn.ClientCacheExpirationInSeconds";
        private const string CacheExpirationBadResponseKey = "AddIn.ClientCacheExpirationBadResponseInSeconds";
        private const string RequestTimeoutKey = "AddIn.RequestTimeout";

        private const string MethodologyUriKey = "AddIn.MethodologyUri";
        private const string PricingNoticeUriKey = "AddIn.PricingNoticeUri";
        private const string SupportUriKey = "AddIn.SupportUri";

        private const string ProxyUrlKey = "Proxy.Url";
        private const string ProxyUsernameKey = "Proxy.Username";
        private const string ProxyPasswordKey = "Proxy.Password";
        private const string ProxyDomainKey = "Proxy.Domain";
        
        private const string SecurityProtocolKey = "SecurityProtocol";

        private const string ApiRequestLimitKey = "ApiRequestLimit";
        private const string ApiRequestLimitDebouncedKey = "ApiRequestLimitDebounced";

        /// <summary>
        /// Registry value name read under RegistryKeyPath by UpdatesEnabled; the other keys here
        /// name appSettings entries.
        /// </summary>
        private const string DisableUpdatesKey = "DisableUpdates";

        /// <summary>
        /// Fallbacks used when the matching entry is missing or not an integer; for example, "abc"
        /// for CacheExpiration yields 600. Parsed values are returned as they are, so zero or
        /// negative numbers pass through.
        /// </summary>
        private const int CacheExpirationDefault = 600;
        private const int CacheExpirationBadResponseDefault = 5;
        private const int RequestTimeoutDefault = 15000;
        private const int UpdateCheckPeriodDaysDefault = 0;

        public bool ForceAutomaticRecalculateOnOpen
        {
            get
            {
                // bool.TryParse accepts only true or false, ignoring case and surrounding
                // whitespace, so "1" or a missing entry yields false.
                if (bool.TryParse(ConfigurationManager.AppSettings[ForceAutomaticRecalculateOnOpenKey], out var result))
                {
                    return result;
                }
                return false;
            }
        }

        public bool AutomaticUpdatesEnabled
        {
            get
            {
                if (bool.TryParse(ConfigurationManager.AppSettings[AutomaticUpdatesEnabledKey], out var result))
                {
                    return result;
                }

                // Unlike ForceAutomaticRecalculateOnOpen, a missing or unparsable entry leaves
                // automatic updates on.
                return true;
            }
        }

        public bool UpdatesEnabled
        {
            get
            {
                try
                {
                    // Opened read-only. A missing subkey gives null, which the null-conditional
                    // call below turns into a null value.
                    using var registryKey = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
                    // A missing value becomes 0, so only a stored 1 disables updates; 0, 2 or no
                    // value all leave them enabled. A value stored as a string fails the unboxing
                    // cast and lands in the catch.
                    var value = (int?)(registryKey?.GetValue(DisableUpdatesKey)) ?? 0; 
                    return value != 1;
                }
                catch
                {
                    // Any registry failure, including a denied read or a value of the wrong type,
                    // keeps updates enabled.
                    return true;
                }
            }
        }

        public string DownloadNewVersionUri
        {
            get => ConfigurationManager.AppSettings[DownloadNewVersionUriKey];
        }

        public string MindTricksUri
        {
            get => ConfigurationManager.AppSettings[MindTricksUriKey];
        }

        public string AnalyticsUri
        {
            get => ConfigurationManager.AppSettings[AnalyticsUriKey];
        }

        public string MarketDataUri
        {
            get => ConfigurationManager.AppSettings[MarketDataUriKey];
        }

        public string LoginUri
        {
            get => ConfigurationManager.AppSettings[LoginUriKey];
        }

        public string AuthenticationUri
        {
            get => ConfigurationManager.AppSettings[AuthenticationUriKey];
        }

        public string Scopes
        {
            get => ConfigurationManager.AppSettings[ScopesKey];
        }

        public string ClientId
        {
            get => ConfigurationManager.AppSettings[ClientIdKey];
        }

        public string ClientSecret
        {
            get => ConfigurationManager.AppSettings[ClientSecretKey];
        }

        public string RedirectionUri
        {
            get => ConfigurationManager.AppSettings[RedirectionUriKey];
        }

        public string EndSessionUri
        {
            get => ConfigurationManager.AppSettings[EndSessionUriKey];
        }

        public string RevocationUri
        {
            get => ConfigurationManager.AppSettings[RevocationUriKey];
        }

        public int UpdateCheckPeriodDays
        {
            get
            {
                if (int.TryParse(ConfigurationManager.AppSettings[UpdateCheckPeriodDaysKey], out var value))
                {
                    return value;
                }
                // A missing or non-numeric entry gives 0 days.
                return UpdateCheckPeriodDaysDefault;
            }
        }

        public string AppCacheApiUrl
        {
            get => ConfigurationManager.AppSettings[AppCacheApiUrlKey];
        }

        public string AppCacheAppId
        {
            get => ConfigurationManager.AppSettings[AppCacheAppIdKey];
        }

        public int CacheExpiration
        {
            get {
                if (int.TryParse(ConfigurationManager.AppSettings[CacheExpirationKey], out var value))
                {
                    return value;
                }
                return CacheExpirationDefault;
            }
        }

        public int CacheExpirationBadResponse
        {
            get {
                if (int.TryParse(ConfigurationManager.AppSettings[CacheExpirationBadResponseKey], out var value))
                {
                    return value;
                }
                return CacheExpirationBadResponseDefault;
            }
        }

        public int RequestTimeout
        {
            get {
                if (int.TryParse(ConfigurationManager.AppSettings[RequestTimeoutKey], out var value))
                {
                    return value;
                }
                return RequestTimeoutDefault;
            }
        }

        public Uri MethodologyUri
        {
            // new Uri throws on a null or relative string, so a missing entry surfaces here as an
            // exception rather than a null. PricingNoticeUri and SupportUri behave the same way.
            get => new Uri(ConfigurationManager.AppSettings[MethodologyUriKey]);
        }

        public Uri PricingNoticeUri
        {
            get => new Uri(ConfigurationManager.AppSettings[PricingNoticeUriKey]);
        }

        public Uri SupportUri
        {
            get => new Uri(ConfigurationManager.AppSettings[SupportUriKey]);
        }

        /// <summary>
        /// Proxy settings are passed through unparsed, and an absent entry reads as null.
        /// </summary>
        public string ProxyUrl
        {
            get => ConfigurationManager.AppSettings[ProxyUrlKey];
        }

        public string ProxyUsername
        {
            get => ConfigurationManager.AppSettings[ProxyUsernameKey];
        }

        public string ProxyPassword
        {
            get => ConfigurationManager.AppSettings[ProxyPasswordKey];
        }

        public string ProxyDomain
        {
            get => ConfigurationManager.AppSettings[ProxyDomainKey];
        }

        public int SecurityProtocol
        {
            // int.Parse throws ArgumentNullException when the entry is absent and FormatException
            // when it is not a number. There is no default, and the same holds for both
            // request-limit properties below.
            get => int.Parse(ConfigurationManager.AppSettings[SecurityProtocolKey]);
        }

        public int ApiRequestLimit
        {
            get => int.Parse(ConfigurationManager.AppSettings[ApiRequestLimitKey]);
        }

        public int ApiRequestLimitDebounced
        {
            get => int.Parse(ConfigurationManager.AppSettings[ApiRequestLimitDebouncedKey]);
        }
    }
}
