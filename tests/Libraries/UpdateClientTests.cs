using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Mind.Tricks.Excel.Updater;
using Xunit;

namespace Tests.Libraries
{
    public class UpdateClientTests
    {
        private class Config : IUpdateConfig
        {
            public string FusionAppCacheApiUri { get; set; }
            public string FusionAppCacheAppId => "excel";
        }

        private static (HttpListener, string) Listen(int status, string body)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            var prefix = $"http://127.0.0.1:{port}/appcache/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body), 0, Encoding.UTF8.GetByteCount(body));
                context.Response.Close();
            });
            return (listener, prefix);
        }

        [Fact]
        public void LatestVersionInfoIsReadFromTheCheckAddress()
        {
            var (listener, prefix) = Listen(200, "{\"UpdateAvailable\":true,\"UpdateRequired\":false,\"CurrentVersion\":\"2.0.0\"}");
            using (listener as System.IDisposable)
            {
                var result = new UpdateClient(new Config { FusionAppCacheApiUri = prefix }).GetLatestVersionInfo("1.0.0");

                Assert.False(result.IsError);
                Assert.True(result.UpdateAvailable);
                Assert.Equal("2.0.0", result.CurrentVersion);
            }
        }

        [Fact]
        public async Task AFailedCheckIsAnError()
        {
            var (listener, prefix) = Listen(500, "{}");
            using (listener as System.IDisposable)
            {
                var result = await new UpdateClient(new Config { FusionAppCacheApiUri = prefix }).GetLatestVersionInfoAsync("1.0.0");

                Assert.True(result.IsError);
                Assert.False(result.UpdateAvailable);
            }
        }
    }
}
