using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using ExcelDna.Integration;
using Mind.Tricks.Excel;
using Mind.Tricks.Excel.AddIns;
using Mind.Tricks.Excel.Ribbon;
using Mind.Tricks.Excel.Security;
using Mind.Tricks.Excel.Update;
using Mind.Tricks.Excel.ViewModels;

namespace Example
{
    /// <summary>
    /// Does Excel's part and no more: loads the add-in with its settings into the stand-in host,
    /// signs in, puts the formulas it is given into cells, calculates until no cell waits, presses
    /// ribbon buttons and prints the cells that hold values.
    /// Arguments: [--login USER PASSWORD] [--logout] [--ribbon ID]... [CELL FORMULA]...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (!ExcelHost.LoadAddIn(typeof(MindTricksPlugin).Assembly))
            {
                ShowStartupUpdate();
            }
            ExcelHost.OpenWorkbook();

            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--login":
                        Console.WriteLine(SignIn(args[++i], args[++i]) ? "Signed in" : "Sign-in refused");
                        break;
                    case "--logout":
                        Press("logoutButton");
                        break;
                    case "--ribbon":
                        Press(args[++i]);
                        break;
                    default:
                        ExcelHost.SetFormula(args[i], args[++i]);
                        continue;
                }
                ExcelHost.Calculate(full: false);
            }
            ExcelHost.Calculate(full: false);

            foreach (var (address, value) in ExcelHost.UsedCells())
            {
                Console.WriteLine($"{address}\t{ExcelHost.Display(value)}");
            }
            Console.WriteLine($"Ribbon: loginButton {(ExcelHost.IsVisible("loginButton") ? "shown" : "hidden")}, logoutButton {(ExcelHost.IsVisible("logoutButton") ? "shown" : "hidden")}");
            ExcelHost.CloseAddIns();
            return 0;
        }

        /// <summary>
        /// Presses a ribbon button. Where its callback needs WPF, which does not run here, the work
        /// it does besides its window is done as the callback would.
        /// </summary>
        private static void Press(string controlId)
        {
            try
            {
                if (ExcelHost.PressButton(controlId))
                {
                    return;
                }
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"{controlId}: {e.InnerException.Message}");
                return;
            }

            Console.WriteLine($"{controlId}: needs WPF, which does not run here");
            switch (controlId)
            {
                case "logoutButton":
                    RefreshTokenAuthenticator.Logout();
                    Console.WriteLine("Logged out");
                    break;
                case "aboutButton":
                    var about = new AboutViewModel { ShowAboutInfo = true };
                    about.CheckUpdateCommand.Execute(null);
                    while (about.ShowLoader)
                    {
                        Thread.Sleep(50);
                    }
                    Console.WriteLine($"{about.VersionInfo}{about.ClientVersion}: {about.UpdateMessage}");
                    break;
            }
        }

        /// <summary>
        /// The rest of the start, whose update window needs WPF: the startup update check, and
        /// what the update-only About window would show when an update is available or required.
        /// </summary>
        private static void ShowStartupUpdate()
        {
            Console.WriteLine("AutoOpen: its update window needs WPF, which does not run here");
            var about = new AboutViewModel();
            var updateResult = UpdateAction.StartupUpdateCheckAction();
            about.SetUpdateState(updateResult);
            if (updateResult != null && (updateResult.UpdateAvailable || updateResult.UpdateRequired))
            {
                Console.WriteLine($"{about.NewVersionBeforeText} {about.NewVersion} {about.NewVersionAfterText}: {about.UpdateMessage}; update required: {about.ShowUpdateRequiredMessage}");
            }
        }

        /// <summary>
        /// Signs in as the login dialog does: the user fills in the sign-in page, which redirects to
        /// the redirect address with a code; the code is exchanged for tokens, which are stored.
        /// </summary>
        public static bool SignIn(string user, string password)
        {
            var settings = ApplicationContext.Current.SettingsProvider;
            var loginUri = new Uri(settings.LoginUri);
            var query = HttpUtility.ParseQueryString(loginUri.Query);
            var login = (HttpWebRequest)WebRequest.Create(loginUri.GetLeftPart(UriPartial.Path));
            login.Method = "POST";
            login.AllowAutoRedirect = false;
            login.ContentType = "application/x-www-form-urlencoded";
            using (var writer = new StreamWriter(login.GetRequestStream()))
            {
                writer.Write($"username={HttpUtility.UrlEncode(user)}&password={HttpUtility.UrlEncode(password)}&client_id={HttpUtility.UrlEncode(query["client_id"])}&redirect_uri={HttpUtility.UrlEncode(query["redirect_uri"])}");
            }
            using (var response = (HttpWebResponse)login.GetResponse())
            {
                if (response.StatusCode != HttpStatusCode.Found)
                {
                    return false;
                }

                var code = Regex.Match(new Uri(response.Headers["Location"]).Query, @"(?<=code=)[^&]*").Value;
                var tokens = new AuthRequest().Authenticate(settings.AuthenticationUri, new[]
                {
                    new KeyValuePair<string, string>("grant_type", "authorization_code"),
                    new KeyValuePair<string, string>("code", code),
                    new KeyValuePair<string, string>("scope", settings.Scopes),
                    new KeyValuePair<string, string>("client_id", settings.ClientId),
                    new KeyValuePair<string, string>("client_secret", settings.ClientSecret),
                    new KeyValuePair<string, string>("redirect_uri", settings.RedirectionUri)
                });
                if (tokens == null || !tokens.IsSuccessful)
                {
                    return false;
                }

                RefreshTokenAuthenticator.UpdateTokens(tokens);
                RibbonController.Current.Invalidate();
                return true;
            }
        }
    }
}
