/*
 * Excel-DNA ribbon whose markup comes from an embedded resource; its public methods are the
 * callbacks that markup refers to. OnRibbonLoad stores the ribbon handle and publishes this
 * instance as Current, and Invalidate depends on that handle. Invalidating makes Excel query
 * GetVisible again, which swaps the login and logout buttons according to authentication state.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using ExcelDna.Integration.CustomUI;
using Mind.Tricks.Excel.UI;
using Mind.Tricks.Excel.ViewModels;
using Mind.Tricks.Excel.Calculation;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.Functions;

namespace Mind.Tricks.Excel.Ribbon
{
    [ComVisible(true)]
    public class RibbonController : ExcelRibbon
    {
        private const string RibbonUiXmlResourceKey = "Mind.Tricks.Excel.Ribbon.Ribbon.xml";

        private IRibbonUI _ribbonUI;

        public static RibbonController Current { get; private set; }

        public void OnRibbonLoad(IRibbonUI ribbonUI)
        {
            // Must be set before Invalidate runs, otherwise _ribbonUI is null and Invalidate
            // throws.
            _ribbonUI = ribbonUI;
            Current = this;
        }

        public override string GetCustomUI(string RibbonID)
        {
            // GetManifestResourceStream returns null when the name does not match, and the
            // StreamReader constructor then throws ArgumentNullException.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(RibbonUiXmlResourceKey))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public bool GetVisible(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "loginButton":
                    return !AuthenticationState.IsAuthenticated;

                case "logoutButton":
                    return AuthenticationState.IsAuthenticated;

                default:
                    return true;
            }
        }

        public void ShowLoginPopup(IRibbonControl control)
        {
            // Each click builds a fresh auth request, view model and dialog. Invalidate is handed
            // over as the callback that re-reads button visibility.
            PopupHelper.ShowPopup(() =>
            {
                var launcher = new AuthRequest();
                var viewModel = new LoginViewModel(launcher);
                return new LoginDialog(viewModel);
            }, Invalidate);
        }

        public void Logout(IRibbonControl control)
        {
            RefreshTokenAuthenticator.Logout();
            // RefreshTokenAuthenticator.Logout already invalidates the ribbon once; this call
            // repeats it.
            Invalidate();
            MessageBox.Show("You have been logged out");
        }

        public void ShowAboutPopup(IRibbonControl control)
        {
            PopupHelper.ShowPopup(() =>
            {
                var viewModel = new AboutViewModel { ShowAboutInfo = true };
                var aboutWindow = new AboutDialog(viewModel); 
                // Starts the update check with the window as its parameter before the window is
                // returned for display.
                viewModel.CheckUpdateCommand.Execute(aboutWindow);
                return aboutWindow;
            });
        }

        public void OpenLink(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "methodology":
                    // Process.Start with a URL string opens it through the shell. Control ids not
                    // listed here do nothing.
                    Process.Start(ApplicationContext.Current.SettingsProvider.MethodologyUri.ToString());
                    break;
                
                case "pricingNotice":
                    Process.Start(ApplicationContext.Current.SettingsProvider.PricingNoticeUri.ToString());
                    break;
                
                case "support":
                    Process.Start(ApplicationContext.Current.SettingsProvider.SupportUri.ToString());
                    break;
            }
        }

        public void GetReferenceData(IRibbonControl control)
        {
            var viewModel = new InstrumentSearchViewModel(PriceFunctionsDefinitions.Client);
            var dialog = new AvailableInstrumentsDialog(viewModel);
            // ShowDialog is modal and blocks this callback until the window closes.
            dialog.ShowDialog();
        }

        public void RecalculateAll(IRibbonControl control)
        {
            var formulasCalculator = new FormulasCalculator();
            formulasCalculator.CalculateAllFormulasEverywhere();
        }


        public void Invalidate()
        {
            _ribbonUI.Invalidate();
        }
    }
}
