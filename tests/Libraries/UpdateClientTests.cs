/*
 * Checks UpdateClient's version check against the server's appcache endpoint, using a small config
 * whose app ID each test sets. A known app with an older version reports an update as both
 * available and required. An unknown app reports an error with no update.
 */
using System.Threading.Tasks;
using Mind.Tricks.Excel.Updater;
using Xunit;

namespace Tests.Libraries
{
    [Collection(nameof(StandIn))]
    public class UpdateClientTests
    {
        /// <summary>
        /// Points the client at the shared server's appcache address, with the app ID set by each
        /// test.
        /// </summary>
        private class Config : IUpdateConfig
        {
            public string FusionAppCacheApiUri => StandIn.Server.BaseAddress + "appcache/";
            public string FusionAppCacheAppId { get; set; }
        }

        [Fact]
        public void LatestVersionInfoComparesTheVersionWithTheService()
        {
            var result = new UpdateClient(new Config { FusionAppCacheAppId = "excel-addin" }).GetLatestVersionInfo("0.9.0.0");

            Assert.False(result.IsError);
            Assert.True(result.UpdateAvailable);
            Assert.True(result.UpdateRequired);
            Assert.Equal(StandIn.Server.Data.Updates["excel-addin"].LatestVersion, result.CurrentVersion);
        }

        [Fact]
        public async Task AFailedCheckIsAnError()
        {
            // An app ID the server does not know makes the check an error, and it reports no
            // update available.
            var result = await new UpdateClient(new Config { FusionAppCacheAppId = "unknown-app" }).GetLatestVersionInfoAsync("1.0.0.0");

            Assert.True(result.IsError);
            Assert.False(result.UpdateAvailable);
        }
    }
}
