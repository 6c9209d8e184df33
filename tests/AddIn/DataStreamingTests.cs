using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mind.Tricks.Excel.DataStreaming;
using Mind.Tricks.Excel.Functions;
using Mind.Tricks.Excel.Models.Requests;
using PririVo.Tricks.Api.Domain.Prices;
using RestSharp;
using Xunit;

namespace Tests.AddIn
{
    [Collection(nameof(StandIn))]
    public class DataStreamingTests
    {
        private static string[] RequestsDuring(Action action)
        {
            var before = StandIn.Server.Requests.Count;
            action();
            return StandIn.Server.Requests.Skip(before).Select(Uri.UnescapeDataString).ToArray();
        }

        [Fact]
        public void CacheKeepsAResultWithAnErrorOnlyForTheBadResponseTime()
        {
            var cache = new ApiCache();
            cache.Set("good", Task.FromResult(("prices", (object)null)));
            cache.Set("bad", Task.FromResult(((string)null, (object)"#N/A N/A")));

            Thread.Sleep(TimeSpan.FromSeconds(5.5));

            Assert.True(cache.TryGet<string>("good", out var good));
            Assert.Equal("prices", good.Result.Item1);
            Assert.False(cache.TryGet<string>("bad", out _));
        }

        [Fact]
        public void PriceRequestsAreBundledBySymbolThenByDateAndLatestApart()
        {
            var queue = new ApiRequestQueue(PriceFunctionsDefinitions.Client);
            (IApiPrice Price, object Error)[] results = null;
            var requests = RequestsDuring(() =>
            {
                var tasks = new[] { "2024-01-02", "2024-01-03", "2024-01-04" }
                    .Select(d => queue.AddPriceRequest("MB-CO-0005", "test", DateTimeOffset.Parse(d)))
                    .Concat(new[] { "MB-AL-0001", "XX-404" }.Select(s => queue.AddPriceRequest(s, "test", DateTimeOffset.Parse("2024-01-05"))))
                    .Append(queue.AddPriceRequest("MB-CO-0005", "test", default))
                    .ToArray();
                results = tasks.Select(t => t.Result).ToArray();
            }).Where(r => r.StartsWith("GET /api/Prices")).OrderBy(r => r).ToArray();

            Assert.Equal(3, requests.Length);
            Assert.Contains("symbols=MB-AL-0001,XX-404&dates=2024-01-05", requests[0]);
            Assert.Contains("symbols=MB-CO-0005&dates=2024-01-02,2024-01-03,2024-01-04", requests[1]);
            Assert.Contains("symbols=MB-CO-0005&fields", requests[2]);
            Assert.All(results.Take(4), r => Assert.Null(r.Error));
            Assert.Equal("#N/A Instrument XX-404 was not found or is not available to you", results[4].Error);
            Assert.Equal("2024-03-15", results[5].Price.AssessmentDate.ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void InstrumentRequestsForOneSymbolShareOneCall()
        {
            var queue = new ApiRequestQueue(PriceFunctionsDefinitions.Client);
            var requests = RequestsDuring(() =>
            {
                var tasks = new[] { "MB-CO-0005", "mb-co-0005", "MB-NI-0002" }.Select(s => queue.AddInstrumentRequest(s, "test")).ToArray();
                Assert.Equal(new[] { "MB-CO-0005", "MB-CO-0005", "MB-NI-0002" }, tasks.Select(t => t.Result.Instrument.Symbol));
            }).Where(r => r.StartsWith("GET /api/Instruments")).ToArray();

            Assert.Contains("symbols=MB-CO-0005,mb-co-0005,MB-NI-0002", Assert.Single(requests));
        }

        [Fact]
        public void FailedResponsesGiveTheCellErrorForTheirStatus()
        {
            var withoutToken = new ApiRequestQueue(new RestClient(StandIn.Server.BaseAddress + "api/"));
            Assert.Equal("#N/A Log in required", withoutToken.AddPriceRequest("MB-CO-0005", "test", default).Result.Error);

            var queue = new ApiRequestQueue(PriceFunctionsDefinitions.Client);
            var (_, _, unknownType) = queue.AddPriceHistoryRequestAsync("test", "MB-CO-0005", DateTimeOffset.Parse("2024-01-01"), default, FillSetting.ValueOnly, "WeeklyAverage").Result;
            Assert.Equal("#N/A Price calculation type not found", unknownType);

            var (_, _, noRate) = queue.AddPriceHistoryRequestAsync("test", "MB-CO-0005", DateTimeOffset.Parse("2024-01-01"), DateTimeOffset.Parse("2024-01-31"), FillSetting.ValueOnly, null, "CNY").Result;
            Assert.StartsWith("#N/A No conversion rate", (string)noRate);
        }
    }
}
