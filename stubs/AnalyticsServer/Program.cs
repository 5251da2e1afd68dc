// Stand-in for: the TELDEDOR server (its AnalyticsService web service), started as a program for a
// run of the TELDEDOR program on this machine:
//   AnalyticsServer.StandIn [port] [folder]
// serves on 127.0.0.1 (port 0 or none: a free port), keeping its database in folder/AnalyticsServer.xml
// when a folder is given (in memory otherwise), and prints the service address on its first line.
// No time is paid for any website here: the stand-in's shop issues no notes.
using System;
using System.Globalization;
using System.Threading;

namespace BELRIDOR.WebAnalyticsServerLibrary
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0;
			var server = new AnalyticsServer(args.Length > 1 ? args[1] : null);
			if (args.Length > 1)
				server.InstallDatabase();
			var service = new AnalyticsServiceStandIn(server);
			Console.WriteLine(service.Start("127.0.0.1", port));
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
