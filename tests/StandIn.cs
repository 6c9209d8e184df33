using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using ExcelDna.Integration;
using Mind.Tricks.Excel.AddIns;
using Mind.Tricks.Excel.Security;
using TricksServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The stand-in server on the port the add-in's settings name, and the add-in loaded into the
    /// stand-in host with a fresh workbook, signed in as the example does.
    /// </summary>
    public sealed class StandIn
    {
        public static StandInServer Server { get; private set; }

        public StandIn()
        {
            // Mono's System.Web, once used, puts in a configuration system of its own that in a test's
            // app domain no longer finds the test's config file; the first one is put back.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            var testConfigSystem = configSystem.GetValue(null);
            HttpUtility.UrlEncode("=");
            configSystem.SetValue(null, testConfigSystem);

            if (Directory.Exists(AuthenticationState.TokenStoreDirectory))
            {
                Directory.Delete(AuthenticationState.TokenStoreDirectory, true);
            }
            Server = new StandInServer(18080, StandInData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            Server.Start();
            ExcelHost.QuietPeriod = TimeSpan.FromMilliseconds(400);
            ExcelHost.LoadAddIn(typeof(MindTricksPlugin).Assembly);
            ExcelHost.OpenWorkbook();
            Assert.True(Example.Program.SignIn("analyst", "analyst-password"));
        }

        /// <summary>Puts a formula into a cell, calculates and answers what the cell shows.</summary>
        public static string Calculate(string cell, string formula)
        {
            ExcelHost.SetFormula(cell, formula);
            ExcelHost.Calculate(full: false);
            return ExcelHost.Display(ExcelHost.GetValue(cell));
        }

        public static string Show(string cell) => ExcelHost.Display(ExcelHost.GetValue(cell));
    }

    [CollectionDefinition(nameof(StandIn))]
    public class StandInCollection : ICollectionFixture<StandIn>
    {
    }
}
