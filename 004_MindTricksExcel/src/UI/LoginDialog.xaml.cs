/*
 * Wires the login window to its view model. On load, the view model gets the WebView2 and Browser
 * navigates to its address. Each control's navigation completion and the window's closing are
 * passed to commands, and the view model is disposed once the window closes.
 */
using System.Windows;
using Mind.Tricks.Excel.UI.ViewModels;

namespace Mind.Tricks.Excel.UI
{
    public partial class LoginDialog : Window
    {
        public LoginDialog(ILoginViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += (sender, e) =>
            {
                viewModel.LoginDialogLoadedCommand.Execute(WebView);
                Browser.Navigate(viewModel.Address);
            };
            WebView.NavigationCompleted += (sender, e) => viewModel.WebViewNavigatedCommand.Execute(WebView);
            Browser.LoadCompleted += (sender, e) => viewModel.WebBrowserNavigatedCommand.Execute(Browser);
            Closing += (sender, e) => viewModel.LoginDialogClosingCommand.Execute(WebView);
            Closed += (sender, e) => viewModel.Dispose();
        }
    }
}
