/*
 * Backs the About window with fixed text, flags derived from settings, and commands that check for
 * updates or run an upgrade. A check hides both boxes, shows the loader and disables the check
 * button. It then awaits UpdateAction.CheckUpdateActionAsync and passes the result to
 * SetUpdateState. SetUpdateState resets the loader and shows either a message box (for an error or
 * when up to date) or an upgrade box. An upgrade awaits UpdateAction.PerformUpgrade and then
 * closes the given window, or shows a file-server error if it fails. Each property with a private
 * setter raises a change notification so bindings refresh.
 */
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Mind.Tricks.Excel.Update;
using static Mind.Tricks.Excel.Telemetry.Logging;
using Mind.Tricks.Excel.UI.ViewModels;
using Mind.Tricks.Excel.Updater;
using System.Windows;

namespace Mind.Tricks.Excel.ViewModels
{
    public class AboutViewModel : ViewModelBase, IAboutViewModel
    {
        private string _updateMessage;
        private string _messageBoxStyle;
        private bool _showUpgradeBox;
        private string _upgradeBoxStyle;
        private bool _showLoader;
        private bool _showMessageBox;
        private string _newVersion;
        private string _upgradeBoxCloseButtonText;
        private bool _enableCheckUpdateButton;
        private bool _showUpdateRequiredMessage;

        /// <summary>
        /// Height grows to fit the about text: 570 when ShowAboutInfo is true, otherwise 200.
        /// </summary>
        public int MinHeight => ShowAboutInfo ? 570 : 200;

        /// <summary>
        /// Read from the current context on every get, unlike UpdatesEnabled, which is captured
        /// once per instance.
        /// </summary>
        public bool EnableUpdatePanel => ApplicationContext.Current.SettingsProvider.AutomaticUpdatesEnabled;

        public string DownloadLink => ApplicationContext.Current.SettingsProvider.DownloadNewVersionUri;

        public string ContactAdministratorMessage => CommonValues.About.ContactAdministratorMessage;

        public string CheckForUpdatesButtonText => CommonValues.About.CheckForUpdatesButtonText;

        public string CheckForUpdatesButtonInfoMessage => CommonValues.About.CheckForUpdatesButtonInfoMessage;

        public string CopyRight => CommonValues.About.Copyright;

        public string Description => "Contoso Pricing Ltd aims to provide leading pricing intelligence, including independent industry benchmarks, for the metal and mining industry. The group’s global portfolio of news, analysis, conferences and insight services complement these price benchmarks.";

        public bool ShowAboutInfo { get; set; }

        public string VersionInfo => CommonValues.About.VersionInfo;

        public string ClientVersion => CommonValues.About.ClientVersion.ToString();

        public bool ShowUpdateButtons => UpdatesEnabled;

        /// <summary>
        /// Both the updates setting and ShowAboutInfo must be true for the button to appear.
        /// </summary>
        public bool ShowCheckForUpdatesButton => UpdatesEnabled && ShowAboutInfo;

        public bool ShowLoader
        {
            get
            {
                return _showLoader;
            }
            private set
            {
                _showLoader = value;
                RaisePropertyChanged(() => ShowLoader);
            }
        }

        public string NewVersion
        {
            get
            {
                return _newVersion;
            }
            private set
            {
                _newVersion = value;
                RaisePropertyChanged(() => NewVersion);
            }
        }

        public string UpdateMessage
        {
            get
            {
                return _updateMessage;
            }
            private set
            {
                _updateMessage = value;
                RaisePropertyChanged(() => UpdateMessage);
            }
        }

        public bool ShowMessageBox
        {
            get
            {
                return _showMessageBox;
            }
            private set
            {
                _showMessageBox = value;
                RaisePropertyChanged(() => ShowMessageBox);
            }
        }

        public string MessageBoxStyle
        {
            get
            {
                return _messageBoxStyle;
            }
            private set
            {
                _messageBoxStyle = value;
                RaisePropertyChanged(() => MessageBoxStyle);
            }
        }

        public bool ShowUpgradeBox
        {
            get
            {
                return _showUpgradeBox;
            }
            private set
            {
                _showUpgradeBox = value;
                RaisePropertyChanged(() => ShowUpgradeBox);
            }
        }

        public string UpgradeBoxStyle
        {
            get
            {
                return _upgradeBoxStyle;
            }
            private set
            {
                _upgradeBoxStyle = value;
                RaisePropertyChanged(() => UpgradeBoxStyle);
            }
        }

        public string NewVersionBeforeText => CommonValues.About.NewVersionBeforeText;

        public string NewVersionAfterText => CommonValues.About.NewVersionAfterText;

        public bool ShowUpdateRequiredMessage
        {
            get
            {
                return _showUpdateRequiredMessage;
            }
            private set
            {
                _showUpdateRequiredMessage = value;
                RaisePropertyChanged(() => ShowUpdateRequiredMessage);
            }
        }

        public string UpgradeBoxCloseButtonText
        {
            get
            {
                return _upgradeBoxCloseButtonText;
            }
            private set
            {
                _upgradeBoxCloseButtonText = value;
                RaisePropertyChanged(() => UpgradeBoxCloseButtonText);
            }
        }

        public bool EnableCheckUpdateButton
        {
            get
            {
                return _enableCheckUpdateButton;
            }
            private set
            {
                _enableCheckUpdateButton = value;
                RaisePropertyChanged(() => EnableCheckUpdateButton);
            }
        }

        /// <summary>
        /// Each get builds a new command; the window to close arrives as the command parameter, and
        /// PerformUpgradeAction also executes it directly after a successful upgrade.
        /// </summary>
        public RelayCommand<Window> CloseCommand
        {
            get
            {
                return new RelayCommand<Window>((window) => { window.Close(); });
            }
        }

        public RelayCommand CloseMessageCommand
        {
            get
            {
                // Hides only the message box; an open upgrade box stays visible.
                return new RelayCommand(() => { ShowMessageBox = false; });
            }
        }

        public RelayCommand CheckUpdateCommand
        {
            get
            {
                return new RelayCommand(CheckUpdateAction);
            }
        }

        public RelayCommand<Window> PerformUpgradeCommand
        {
            get
            {
                return new RelayCommand<Window>(PerformUpgradeAction);
            }
        }

        /// <summary>
        /// The loader and button reset happen inside SetUpdateState, so they change back only once
        /// the awaited check returns a result, null included.
        /// </summary>
        private async void CheckUpdateAction()
        {
            Logger.Info("Initiating update check sequence");
            ShowServerRequestStart();
            SetUpdateState(await UpdateAction.CheckUpdateActionAsync());
        }

        private async void PerformUpgradeAction(Window window)
        {
            Logger.Info("Initiating upgrade sequence");
            ShowServerRequestStart();
            try
            {
                await UpdateAction.PerformUpgrade();
                Logger.Info("Sending close command to Excel as part of upgrade sequence. Bye-bye!");
                // Closing the window is the last step of a successful upgrade; the finally block
                // still resets the loader afterwards.
                CloseCommand.Execute(window);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // MessageBoxStyle is not set here, so the box keeps whichever style was assigned
                // last.
                UpdateMessage = CommonValues.Messages.Errors.FileServer;
                ShowMessageBox = true;
            }
            finally
            {
                ShowServerRequestEnd();
            }
        }

        /// <summary>
        /// A null result is handled the same as an error result, and the loader is reset first on
        /// every path.
        /// </summary>
        public void SetUpdateState(UpdateResult updateResult)
        {
            ShowServerRequestEnd();
            // Assigned even on error, and it becomes null when no result came back.
            NewVersion = updateResult?.CurrentVersion;
            if (updateResult == null || updateResult.IsError)
            {
                // Error text comes from the release notes when they contain non-whitespace; for
                // example, IsError with ReleaseNotes "  " shows the generic update-server error.
                UpdateMessage = string.IsNullOrWhiteSpace(updateResult?.ReleaseNotes)
                    ? CommonValues.Messages.Errors.UpdateServer
                    : updateResult.ReleaseNotes;

                if (!UpdatesEnabled)
                {
                    // Appended after a line break, whereas the up-to-date branch appends with a
                    // space.
                    UpdateMessage += "\nUpdates are managed by your system administrator. Please contact them for further information.";
                }

                MessageBoxStyle = "ErrorMessageGridStyle";
                ShowMessageBox = true;
            }
            else
            {
                // UpdateRequired takes precedence for styling: with UpdateAvailable false and
                // UpdateRequired true, the box uses the warning style, shows "Stop Add-In" and
                // displays the required-update message.
                if (updateResult.UpdateAvailable || updateResult.UpdateRequired)
                {
                    // When updates are disabled, the release notes are replaced by the
                    // administrator message, although the upgrade box is still shown.
                    UpdateMessage = UpdatesEnabled
                        ? updateResult.ReleaseNotes
                        : CommonValues.About.UpdatesManagedByAdministratorMessage;
                    UpgradeBoxStyle = updateResult.UpdateRequired ? "WarningMessageGridStyle" : "NotificationMessageGridStyle";
                    UpgradeBoxCloseButtonText = updateResult.UpdateRequired ? "Stop Add-In" : "Ignore";
                    ShowUpdateRequiredMessage = updateResult.UpdateRequired;
                    ShowUpgradeBox = true;
                }
                else
                {
                    UpdateMessage = CommonValues.About.UpToDateMessage;
                    if (!UpdatesEnabled)
                    {
                        UpdateMessage += " Updates are managed by your system administrator. Please contact them for further information.";
                    }

                    MessageBoxStyle = "NotificationMessageGridStyle";
                    ShowMessageBox = true;
                }
            }
        }

        /// <summary>
        /// Hides both boxes so an earlier result is not visible while a new request is pending, and
        /// blocks repeat checks until ShowServerRequestEnd runs.
        /// </summary>
        private void ShowServerRequestStart()
        {
            ShowMessageBox = false;
            ShowUpgradeBox = false;
            ShowLoader = true;
            EnableCheckUpdateButton = false;
        }

        private void ShowServerRequestEnd()
        {
            ShowLoader = false;
            EnableCheckUpdateButton = true;
        }

        /// <summary>
        /// Evaluated once when the view model is constructed; assigning a different
        /// ApplicationContext.Current later does not change it for an existing instance.
        /// </summary>
        public bool UpdatesEnabled { get; } = ApplicationContext.Current.SettingsProvider.UpdatesEnabled;
    }
}
