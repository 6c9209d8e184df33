/*
 * Hooks the add-in into Excel through Excel-DNA's AutoOpen and AutoClose. AutoOpen runs the
 * start-up steps in a fixed order: it sets up web requests, routes AppDomain exceptions to the
 * logger, and registers every worksheet function after filling in any missing help topic. It then
 * subscribes to WorkbookOpen and finally shows the update popup. When a workbook opens and the
 * shared settings ask for it, a full recalculation is queued unless Excel is in manual calculation
 * mode. AutoClose only writes a log line.
 */
using ExcelDna.Integration;
using ExcelDna.Registration;
using Microsoft.Office.Interop.Excel;
using Mind.Tricks.Excel.Helpers;
using Mind.Tricks.Excel.UI;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.Update;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Mind.Tricks.Excel.ViewModels;
using Window = System.Windows.Window;

namespace Mind.Tricks.Excel.AddIns
{
    [ComVisible(true)]
    public partial class MindTricksPlugin : IExcelAddIn
    {
        /// <summary>
        /// Runs for each workbook opened after AutoOpen has subscribed it. The recalculation it
        /// queues works on the application as a whole, not only on the workbook passed in.
        /// </summary>
        private void OnWorkbookOpen(Workbook workbook)
        {
            Application excelApp = (Application)ExcelDnaUtil.Application;

            if (ApplicationContext.Current.SettingsProvider.ForceAutomaticRecalculateOnOpen)
            {
                // In manual mode nothing is queued, so the user keeps control over when formulas
                // recalculate.
                if (excelApp.Calculation != XlCalculation.xlCalculationManual)
                {
                    // QueueAsMacro defers the call until Excel can run macros on its main thread,
                    // which is where the object model may safely be driven; CalculateFull is not
                    // called directly from inside the event.
                    ExcelAsyncUtil.QueueAsMacro(() =>
                    {
                        Logger.Info("About to do Full Calculate on Workbook Open event");
                        excelApp.CalculateFull();
                    });
                }
            }
        }

        /// <summary>
        /// Used as a Select projection in AutoOpen. It changes the registration's attribute in
        /// place and returns the same object, so an explicit help topic is kept and only a null or
        /// blank one gets the support address.
        /// </summary>
        private ExcelFunctionRegistration SetHelpTopic(ExcelFunctionRegistration funcReg)
        {
            if (string.IsNullOrWhiteSpace(funcReg.FunctionAttribute.HelpTopic))
            {
                funcReg.FunctionAttribute.HelpTopic = ApplicationContext.Current.SettingsProvider.SupportUri.ToString();
            }

            return funcReg;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Fatal(e.ExceptionObject);
        }

        /// <summary>
        /// First-chance notifications fire for every thrown exception, including ones caught and
        /// handled later, so entries logged here are not all failures.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            Logger.Error(e.Exception);
        }

        public void AutoOpen()
        {
            // Runs before anything below it, including the startup update check.
            ConfigurationHelper.ConfigureWebRequest();
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            // Each function found by ExcelRegistration passes through SetHelpTopic before
            // RegisterFunctions sends the whole set to Excel.
            ExcelRegistration.GetExcelFunctions().Select(SetHelpTopic).RegisterFunctions();
            ((Application)ExcelDnaUtil.Application).WorkbookOpen += OnWorkbookOpen;
            ShowStartupUpdatePopup();
        }

        /// <summary>
        /// Shows the compact update-only About window when the startup check finds an update
        /// available or required. Kept apart from AutoOpen, which calls it last, since it is the
        /// only part of the start that needs WPF.
        /// </summary>
        private void ShowStartupUpdatePopup()
        {
            var viewModel = new AboutViewModel();
            // Both lambdas share one view model. The first builds the dialog on it. The second
            // runs the update check, stores the result in the view model, and returns true only
            // for a non-null result that reports an update available or required.
            PopupHelper.ShowPopup(() => new AboutDialog(viewModel), () =>
            {
                var updateResult = UpdateAction.StartupUpdateCheckAction();
                viewModel.SetUpdateState(updateResult);
                return updateResult != null && (updateResult.UpdateAvailable || updateResult.UpdateRequired);
            });
        }

        /// <summary>
        /// Only logs; the handlers attached in AutoOpen are not detached here.
        /// </summary>
        public void AutoClose()
        {
            Logger.Info("Add-In stopping");
        }
    }
}
