// Stand-in for the services the add-in talks to: starts TricksServer on 127.0.0.1 at the port
// given as the first argument (18080 when none is given) with the data file beside it.
using System;
using System.IO;
using System.Threading;

namespace TricksServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            using (var server = new StandInServer(port, StandInData.Load(dataFile)))
            {
                server.Start();
                Console.WriteLine($"Stand-in services listening on {server.BaseAddress}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
