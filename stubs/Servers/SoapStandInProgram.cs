// Stand-in for: the product's web service hosts (the BasicService / exception server and the
// SubmissionService), started as a program for a run or a test on this machine.
//   SoapStandInProgram basic [port] [folder]     BasicService; keeps reports in folder
//   SoapStandInProgram submission [port]         SubmissionService
// Prints the service address on its first line, then serves until the process is ended.
using System;
using System.Threading;

namespace BELRIDOR.Stubs.Servers
{
	public static class SoapStandInProgram
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: SoapStandInProgram basic|submission [port] [folder]");
				return 2;
			}
			int port = args.Length > 1 ? int.Parse(args[1]) : 0;
			SoapStandIn server;
			switch (args[0].ToLowerInvariant())
			{
				case "basic":
					server = new BasicServiceStandIn(args.Length > 2 ? args[2] : null);
					break;
				case "submission":
					server = new SubmissionServiceStandIn();
					break;
				default:
					Console.Error.WriteLine("unknown service: " + args[0]);
					return 2;
			}
			Console.WriteLine(server.Start("127.0.0.1", port));
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
