namespace Mind.Tricks.Excel.Providers
{
    using System;

    /// <summary>
    /// Settings provider interface.
    /// </summary>
    public interface ISettingsProvider
    {
        /// <summary>
        /// Gets a value indicating whether to force auto recalc on open.
        /// </summary>
        bool ForceAutomaticRecalculateOnOpen { get; }

        /// <summary>
        /// Gets a value indicating whether automatic updates are enabled.
        /// </summary>
        bool AutomaticUpdatesEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether updates are enabled.
        /// </summary>
        bool UpdatesEnabled { get; }

        /// <summary>
        /// Gets the download new version URI.
        /// </summary>
        string DownloadNewVersionUri { get; }

        /// <summary>
        /// Gets the mind tricks URI.
        /// </summary>
        string MindTricksUri { get; }

        /// <summary>
        /// Gets the analytics URI.
        /// </summary>
        string AnalyticsUri { get; }

        /// <summary>
        /// Gets the market data URI.
        /// </summary>
        string MarketDataUri { get; }

        /// <summary>
        /// Gets the login URI.
        /// </summary>
        string LoginUri { get; }

        /// <summary>
        /// Gets the authentication URI.
        /// </summary>
        string AuthenticationUri { get; }

        /// <summary>
        /// Gets the scopes.
        /// </summary>
        string Scopes { get; }

        /// <summary>
        /// Gets the client Id.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// Gets the client secret.
        /// </summary>
        string ClientSecret { get; }

        /// <summary>
        /// Gets the redirection URI.
        /// </summary>
        string RedirectionUri { get; }

        /// <summary>
        /// Gets the end session URI.
        /// </summary>
        string EndSessionUri { get; }

        /// <summary>
        /// Gets the revocation URI.
        /// </summary>
        string RevocationUri { get; }

        /// <summary>
        /// Gets the update check period in days.
        /// </summary>
        int UpdateCheckPeriodDays { get; }

        /// <summary>
        /// Gets the AppCache API URL.
        /// </summary>
        string AppCacheApiUrl { get; }

        /// <summary>
        /// Gets the application Id.
        /// </summary>
        string AppCacheAppId { get; }

        /// <summary>
        /// Gets the cache expiration time.
        /// </summary>
        int CacheExpiration { get; }

        /// <summary>
        /// Gets the expiration time for bad responses.
        /// </summary>
        int CacheExpirationBadResponse { get; }

        /// <summary>
        /// Gets the request timeout.
        /// </summary>
        int RequestTimeout { get; }

        /// <summary>
        /// Gets the methodology URI.
        /// </summary>
        Uri MethodologyUri { get; }

        /// <summary>
        /// Gets the pricing notice URI.
        /// </summary>
        Uri PricingNoticeUri { get; }

        /// <summary>
        /// Gets the support URI.
        /// </summary>
        Uri SupportUri { get; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        string ProxyUrl { get; }

        /// <summary>
        /// Gets the proxy username.
        /// </summary>
        string ProxyUsername { get; }

        /// <summary>
        /// Gets the proxy password.
        /// </summary>
        string ProxyPassword { get; }

        /// <summary>
        /// Gets the proxy domain.
        /// </summary>
        string ProxyDomain { get; }

        /// <summary>
        /// Kept as an int rather than an enum so settings can carry protocol flags as a number;
        /// callers must convert it before applying it.
        /// </summary>
        int SecurityProtocol { get; }

        /// <summary>
        /// Gets the api request limit.
        /// </summary>
        int ApiRequestLimit { get; }

        /// <summary>
        /// Gets the debounced Api Request Limit.
        /// </summary>
        int ApiRequestLimitDebounced { get; }
    }
}
