// Stand-in for Google Analytics (ClientLogin and the GA Data Export API v2 feeds): the program
// that serves a data set until it is stopped.
//   GoogleAnalytics.StandIn.exe [--prefix http://localhost:8123/] [--data SampleData.xml]
// Point DataFeed at it with the environment variable BELRIDOR_GOOGLE_SERVER=http://localhost:8123
using System;
using System.IO;
using System.Threading;

namespace GoogleAnalyticsStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string prefix = "http://localhost:8123/";
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--prefix")
                    prefix = args[i + 1];
                else if (args[i] == "--data")
                    data = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: GoogleAnalytics.StandIn.exe [--prefix http://localhost:8123/] [--data FILE.xml]");
                    return 2;
                }
            }

            var server = new GoogleAnalyticsServer(AnalyticsData.Load(data));
            var address = new Uri(prefix);
            server.Start(address.Host, address.Port);
            Console.WriteLine("Google Analytics stand-in serving {0} at {1}", data, prefix);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
