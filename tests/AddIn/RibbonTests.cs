/*
 * Drives the add-in's ribbon, session and update paths against the shared server. Tests count the
 * server's requests before an action and read only those logged after it. They check button
 * visibility and ribbon invalidations through the host. Any change to server data or the session
 * sits in a try block whose finally restores the data or signs in again, because every later test
 * in the collection relies on both.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ExcelDna.Integration;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Update;
using Mind.Tricks.Excel.Updater;
using Mind.Tricks.Excel.ViewModels;
using NLog;
using Xunit;
using static Tests.StandIn;

namespace Tests.AddIn
{
    [Collection(nameof(StandIn))]
    public class RibbonTests
    {
        [Fact]
        public void LogoutEndsTheSessionAndSwapsTheLoginButtons()
        {
            // Precondition: the fixture's sign-in has left the logout button showing.
            Assert.False(ExcelHost.IsVisible("loginButton"));
            Assert.True(ExcelHost.IsVisible("logoutButton"));
            var invalidations = ExcelHost.RibbonInvalidations;
            // Only requests logged after this count belong to the logout.
            var before = Server.Requests.Count;

            RefreshTokenAuthenticator.Logout();
            try
            {
                var requests = Server.Requests.Skip(before).ToList();
                // Logout is expected to revoke the refresh token, end the session with the ID
                // token as hint, and delete the stored tokens.
                Assert.Contains(requests, r => r.StartsWith("POST /auth/revoke token=") && r.Contains("token_type_hint=refresh_token"));
                Assert.Contains(requests, r => r.StartsWith("GET /auth/endsession?id_token_hint="));
                Assert.False(File.Exists(AuthenticationState.TokenStoreFile));
                // A higher invalidation count shows the ribbon was told to re-read its buttons,
                // which is how the login and logout buttons swap.
                Assert.True(ExcelHost.RibbonInvalidations > invalidations);
                Assert.True(ExcelHost.IsVisible("loginButton"));
                Assert.False(ExcelHost.IsVisible("logoutButton"));
            }
            finally
            {
                Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
            }
            Assert.False(ExcelHost.IsVisible("loginButton"));
        }

        [Fact]
        public void LogoutEndsLocallyWhenTheSessionIsGoneOrNobodyIsSignedIn()
        {
            try
            {
                // The sign-in service no longer knows this session, and its end answers 400.
                RefreshTokenAuthenticator.UpdateTokens(new TokenResponse { TokenType = "Bearer", AccessToken = "ended", IdToken = "ended", RefreshToken = "ended", Expires = 3600 });
                // Even with the session unknown to the server, logout ends the local session.
                RefreshTokenAuthenticator.Logout();
                Assert.False(AuthenticationState.IsAuthenticated);

                // A second logout with nobody signed in still leaves the login button showing.
                RefreshTokenAuthenticator.Logout();
                Assert.True(ExcelHost.IsVisible("loginButton"));
            }
            finally
            {
                Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
            }
        }

        [Fact]
        public void AnExpiredAccessTokenIsRefreshedWithTheRefreshToken()
        {
            var lifetime = Server.Data.TokenLifetimeSeconds;
            try
            {
                // A one-second token lifetime, with the 1200 ms wait, makes the access token
                // expire before the next call.
                Server.Data.TokenLifetimeSeconds = 1;
                Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
                Thread.Sleep(1200);
                var before = Server.Requests.Count;

                // The price call has to refresh the expired token with the refresh token grant
                // before it can answer.
                Assert.Equal("2211.35", Calculate("AA1", "=GetPrice(\"MB-AL-0001\",\"\",\"Low\",\"2024-01-08\",\"\",\"\")"));
                Assert.Contains(Server.Requests.Skip(before), r => r.StartsWith("POST /auth/token") && r.Contains("grant_type=refresh_token"));
            }
            finally
            {
                // The original lifetime is restored before signing in again, so the new tokens get
                // the normal lifetime.
                Server.Data.TokenLifetimeSeconds = lifetime;
                Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
            }
        }

        [Fact]
        public void AboutShowsWhetherAnUpdateIsAvailableOrRequired()
        {
            var update = Server.Data.Updates["excel-addin"];
            var (latest, minimum) = (update.LatestVersion, update.MinimumVersion);
            // Builds a fresh view model for each check and waits up to ten seconds for the upgrade
            // or message box.
            AboutViewModel Check()
            {
                var about = new AboutViewModel { ShowAboutInfo = true };
                about.CheckUpdateCommand.Execute(null);
                // The loader ends before the result is shown, so wait for the box that shows it.
                Assert.True(SpinWait.SpinUntil(() => about.ShowUpgradeBox || about.ShowMessageBox, 10000));
                return about;
            }

            try
            {
                // A latest version above the installed one, with the minimum unchanged, offers an
                // optional upgrade that can be ignored.
                update.LatestVersion = "2.0.0.0";
                var available = Check();
                Assert.True(available.ShowUpgradeBox);
                Assert.Equal(("2.0.0.0", "NotificationMessageGridStyle", "Ignore"), (available.NewVersion, available.UpgradeBoxStyle, available.UpgradeBoxCloseButtonText));
                Assert.False(UpdateAction.IsDeprecated);

                // Raising the minimum as well turns the offer into a warning whose button stops
                // the add-in, and marks the add-in deprecated.
                update.MinimumVersion = "2.0.0.0";
                var required = Check();
                Assert.Equal(("WarningMessageGridStyle", "Stop Add-In", true), (required.UpgradeBoxStyle, required.UpgradeBoxCloseButtonText, required.ShowUpdateRequiredMessage));
                Assert.True(UpdateAction.IsDeprecated);

                // Without an update entry the check fails and shows the error box.
                Server.Data.Updates.Remove("excel-addin");
                var failed = Check();
                Assert.Equal(("Could not reach update server", "ErrorMessageGridStyle", true), (failed.UpdateMessage, failed.MessageBoxStyle, failed.ShowMessageBox));
            }
            finally
            {
                // The entry is put back before the versions, then the minimum is restored and
                // rechecked before the latest, as in the price tests, so IsDeprecated ends false.
                Server.Data.Updates["excel-addin"] = update;
                update.MinimumVersion = minimum;
                UpdateAction.CheckUpdateAction();
                update.LatestVersion = latest;
            }
            Assert.False(UpdateAction.IsDeprecated);
        }

        [Fact]
        public void UpgradeDownloadsTheInstallerBeforeStartingIt()
        {
            var installer = Path.Combine(Path.GetTempPath(), "ExcelAddin.msi");
            // Deleting any earlier installer lets the content check show that this update
            // downloaded it.
            File.Delete(installer);

            // Starting the installer takes Windows' cmd.exe and msiexec, which this machine lacks.
            Assert.ThrowsAny<Exception>(() => new UpdateClient(new UpdateConfig()).UpdateAsync(LogManager.GetLogger("test")).GetAwaiter().GetResult());

            // The installer's text is what the server holds for excel-addin 1.0.0.0.
            Assert.Equal("Installer of excel-addin 1.0.0.0", File.ReadAllText(installer));
        }

        [Fact]
        public void RecalculateAllCalculatesEveryFormula()
        {
            // ExcelReference takes zero-based first and last rows, then first and last columns, so
            // row 49 and column 29 are cell AD50.
            var symbol = new ExcelReference(49, 49, 29, 29);
            symbol.SetValue("MB-CO-0005");
            Assert.Equal("14.5", Calculate("AA50", "=GetPrice(AD50,\"\",\"Mid\",\"2024-01-02\",\"\",\"\")"));

            symbol.SetValue("MB-AL-0001");
            // After AD50 changes, a calculation that is not full leaves AA50 at the earlier 14.5.
            ExcelHost.Calculate(full: false);
            Assert.Equal("14.5", Show("AA50"));

            // The recalculate button brings AA50 to 2210, the Mid of MB-AL-0001 on 2024-01-02.
            Assert.True(ExcelHost.PressButton("recalculateButton"));
            Assert.Equal("2210", Show("AA50"));
        }
    }
}
