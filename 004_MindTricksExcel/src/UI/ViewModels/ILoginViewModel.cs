using System;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.Web.WebView2.Wpf;

namespace Mind.Tricks.Excel.UI.ViewModels
{
    /// <summary>What the login dialog calls on its view model as its browser controls load and navigate.</summary>
    public interface ILoginViewModel : IDisposable
    {
        Uri Address { get; }

        RelayCommand<WebView2> WebViewNavigatedCommand { get; }

        RelayCommand<WebBrowser> WebBrowserNavigatedCommand { get; }

        RelayCommand<WebView2> LoginDialogLoadedCommand { get; }

        RelayCommand<WebView2> LoginDialogClosingCommand { get; }
    }
}
