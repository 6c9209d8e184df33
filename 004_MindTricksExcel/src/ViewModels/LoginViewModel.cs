/*
 * Runs the interactive sign-in dialog. It shows the login page in a WebView2 control when a
 * WebView2 environment can be created, and otherwise in the legacy WebBrowser control, then
 * watches navigations for the redirect that carries an authorization code. The code is exchanged
 * through IAuthRequest using the authorization-code grant; on success the tokens go to
 * RefreshTokenAuthenticator.UpdateTokens and the dialog window is closed. Visibility properties
 * switch between a loading panel, an offline panel and whichever browser is in use. The WebView2
 * cache lives in a temporary folder that Dispose removes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Telemetry;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.UI.ViewModels;

namespace Mind.Tricks.Excel.ViewModels
{
  public class LoginViewModel : GalaSoft.MvvmLight.ViewModelBase, ILoginViewModel, IDisposable
  {
    /// <summary>
    /// Client settings are captured once per instance, when the view model is created.
    /// </summary>
    private readonly string _scope = ApplicationContext.Current.SettingsProvider.Scopes;
    private readonly string _clientId = ApplicationContext.Current.SettingsProvider.ClientId;
    private readonly string _clientSecret = ApplicationContext.Current.SettingsProvider.ClientSecret;
    private readonly string _redirectUri = ApplicationContext.Current.SettingsProvider.RedirectionUri;

    private readonly IAuthRequest _authRequest;
    /// <summary>
    /// Set once in the constructor. Every command handler and each browser-visibility setter checks
    /// it, so only one browser path is ever active.
    /// </summary>
    private readonly bool _isWebViewSupported;

    #region Commands

    private RelayCommand<WebView2> _webViewNavigatedCommand;

    /// <summary>
    /// Commands are created on first access and then reused, so bindings always see the same
    /// instance.
    /// </summary>
    public RelayCommand<WebView2> WebViewNavigatedCommand =>
      _webViewNavigatedCommand ?? (_webViewNavigatedCommand = new RelayCommand<WebView2>(OnWebViewNavigationCompleted));

    private RelayCommand<WebBrowser> _browserNavigatedCommand;

    public RelayCommand<WebBrowser> WebBrowserNavigatedCommand => _browserNavigatedCommand ??
                                                                  (_browserNavigatedCommand =
                                                                    new RelayCommand<WebBrowser>(
                                                                      OnWebBrowserNavigationCompleted));


    private RelayCommand<WebView2> _loginDialogLoadedCommand;

    public RelayCommand<WebView2> LoginDialogLoadedCommand => _loginDialogLoadedCommand ??
                                                              (_loginDialogLoadedCommand =
                                                                new RelayCommand<WebView2>(OnLoginDialogLoadedAsync));


    private RelayCommand<WebView2> _loginDialogClosingCommand;

    public RelayCommand<WebView2> LoginDialogClosingCommand => _loginDialogClosingCommand ??
                                                               (_loginDialogClosingCommand =
                                                                 new RelayCommand<WebView2>(OnLoginDialogClosing));

    #endregion

    private Visibility _webBrowserVisibility = Visibility.Collapsed;
    private Visibility _webViewVisibility = Visibility.Collapsed;
    /// <summary>
    /// Left at the enum default, Visible, so the loading panel shows until the first navigation
    /// completes.
    /// </summary>
    private Visibility _loadingPanelVisibility;
    private Visibility _offlinePanelVisibility = Visibility.Collapsed;

    public Uri Address => new Uri(ApplicationContext.Current.SettingsProvider.LoginUri);

    public Visibility WebBrowserVisibility
    {
      get => _webBrowserVisibility;
      private set
      {
        // Changes are ignored when WebView2 is in use. OnChangeBrowserVisibility sets both
        // properties and relies on this to reveal only the active browser.
        if (_isWebViewSupported || _webBrowserVisibility == value)
          return;

        _webBrowserVisibility = value;
        RaisePropertyChanged();
      }
    }

    public Visibility WebViewVisibility
    {
      get => _webViewVisibility;
      private set
      {
        if (!_isWebViewSupported || _webViewVisibility == value)
          return;

        _webViewVisibility = value;
        RaisePropertyChanged();
      }
    }

    public Visibility LoadingPanelVisibility
    {
      get => _loadingPanelVisibility;
      private set
      {
        _loadingPanelVisibility = value;
        RaisePropertyChanged();
      }
    }

    public Visibility OfflinePanelVisibility
    {
      get => _offlinePanelVisibility;
      private set
      {
        _offlinePanelVisibility = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Becomes true once the login page itself has loaded; after that, later navigations no longer
    /// change the panels.
    /// </summary>
    private bool _loaded;

    private string _tempWebCacheDir;
    private CoreWebView2Environment _webView2Environment;

    public LoginViewModel(IAuthRequest authRequest)
    {
      Logger.Info("Initiating login sequence");

      _authRequest = authRequest;
      // The constructor blocks until environment creation finishes. Any failure makes the view
      // model use the legacy WebBrowser instead.
      _isWebViewSupported = IsEdgeFoundAsync().Result;
    }

    public void Dispose()
    {
      DeleteWebCacheDir();
    }

    private async Task<bool> IsEdgeFoundAsync()
    {
      try
      {
        // Assigned before creation is attempted, so Dispose still checks for and removes the
        // folder even when creation throws.
        _tempWebCacheDir =
          Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")); // a unique directory path
        // The continuation must not wait for the UI thread, which the constructor blocks.
        _webView2Environment = await CoreWebView2Environment.CreateAsync(null, _tempWebCacheDir).ConfigureAwait(false);

        return _webView2Environment != null;
      }
      catch
      {
        return false;
      }
    }

    private void OnWebViewNavigationCompleted(WebView2 webView)
    {
      if (!_isWebViewSupported)
        return;

      // Example: the query "?code=abc&state=x" gives "abc", and "?state=x&code=abc" also gives
      // "abc". The value is taken up to the next "&" and is not decoded.
      if (webView?.Source != null && webView.Source.Query.Contains("code="))
      {
        var code = Regex.Match(webView.Source.Query, @"(?<=code=)[^&]*")
          .Value; // login return code from the redirect query
        var authenticationResult = ProceedWithAuthentication(code);

        // If the exchange fails, the window stays open on the current page. Closing the window and
        // running the cache-clearing script both happen on the control's UI thread.
        if (authenticationResult)
          webView.Dispatcher.Invoke(() =>
          {
            var mainWindow = Window.GetWindow(webView);
            mainWindow?.Close();
            webView.ExecuteScriptAsync("document.execCommand(\"ClearAuthenticationCache\");");
          });
      }

      if (!_loaded)
      {
        LoadingPanelVisibility = Visibility.Collapsed;

        FinalizeNavigationCompleted(webView?.CoreWebView2.Source);
      }
    }

    private void OnWebBrowserNavigationCompleted(WebBrowser webBrowser)
    {
      if (_isWebViewSupported)
        return;

      // Read late-bound before the closure, so it is available both to the cache-clearing command
      // and for the url below.
      dynamic document = webBrowser.Document;
      if (webBrowser.Source != null && webBrowser.Source.Query.Contains("code="))
      {
        var code = Regex.Match(webBrowser.Source.Query, @"(?<=code=)[^&]*")
          .Value; // login return code from the redirect query
        var authenticationResult = ProceedWithAuthentication(code);

        if (authenticationResult)
          webBrowser.Dispatcher.Invoke(() =>
          {
            var mainWindow = Window.GetWindow(webBrowser);
            mainWindow?.Close();
            document.ExecCommand("ClearAuthenticationCache", false, null);

          });
      }

      if (!_loaded)
      {
        LoadingPanelVisibility = Visibility.Collapsed;
        FinalizeNavigationCompleted(document.url);
      }
    }

    private void FinalizeNavigationCompleted(string url)
    {
      if (url?.StartsWith("res://ieframe.dll") == true)
      {
        OfflinePanelVisibility = Visibility.Visible;
        Logger.Trace("Connectivity problems during logon detected");

        return;
      }

      _loaded = true;
      OnChangeBrowserVisibility(Visibility.Visible);
      Logger.Trace("Navigated to login page");
    }

    private async void OnLoginDialogLoadedAsync(WebView2 webView)
    {
      if (_isWebViewSupported)
      {
        // The control must be initialized with the temporary-folder environment before Source is
        // set, because setting Source first would start initialization with a default environment.
        await InitializeCoreWebView2Async(webView);
        webView.Source = Address;
      }
    }

    private void OnLoginDialogClosing(WebView2 webView)
    {
      if (_isWebViewSupported)
        webView?.Dispose();
    }

    private bool ProceedWithAuthentication(string code)
    {
      Logger.Trace("Received auth code, requesting token");

      // These are the standard OAuth 2.0 authorization-code grant fields; Authenticate places the
      // telemetry pairs ahead of them.
      var list = new List<KeyValuePair<string, string>>
      {
        new KeyValuePair<string, string>("grant_type", "authorization_code"),
        new KeyValuePair<string, string>("code", code),
        new KeyValuePair<string, string>("scope", _scope),
        new KeyValuePair<string, string>("client_id", _clientId),
        new KeyValuePair<string, string>("client_secret", _clientSecret),
        new KeyValuePair<string, string>("redirect_uri", _redirectUri)
      };
      var tokenResponse = _authRequest.Authenticate(ApplicationContext.Current.SettingsProvider.AuthenticationUri, list);

      // A null response, caused by a network or HTTP error, or an unsuccessful response returns
      // false and leaves the tokens untouched.
      if (tokenResponse != null && tokenResponse.IsSuccessful)
      {
        RefreshTokenAuthenticator.UpdateTokens(tokenResponse);
        return true;
      }

      return false;
    }

    private async Task InitializeCoreWebView2Async(WebView2 webView)
    {
      await webView.EnsureCoreWebView2Async(_webView2Environment);
    }

    private void DeleteWebCacheDir()
    {
      if (!string.IsNullOrEmpty(_tempWebCacheDir) && Directory.Exists(_tempWebCacheDir))
      {
        var info = new DirectoryInfo(_tempWebCacheDir);
        try
        {
          // Deletes recursively. Any failure is logged and swallowed, so Dispose does not throw
          // from here.
          info.Delete(true);
        }
        catch (Exception e)
        {
          Logger.Info("DeleteWebCacheDir() error: " + e.Message);
        }
      }
    }

    private void OnChangeBrowserVisibility(Visibility visibility)
    {
      WebViewVisibility = visibility;
      WebBrowserVisibility = visibility;
    }
  }
}
