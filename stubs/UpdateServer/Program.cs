// Stand-in for: the product's update and news server, started as a program for a run on this machine.
//   UpdateServer.StandIn.exe FOLDER [port]
// FOLDER holds the releases (NAME_VERSION.zip / .msi; personal releases in FOLDER/PERSONALCODE/).
// Prints the server's address on its first line, then serves until the process is ended. Point the
// programs at it with the environment variable BELRIDOR_UPDATE_SERVER=ADDRESS.
using System;
using System.Threading;

namespace BELRIDOR.Stubs.UpdateServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: UpdateServer.StandIn.exe FOLDER [port]");
				return 2;
			}
			var server = new UpdateServerStandIn(args[0]);
			Console.WriteLine(server.Start("127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : 0));
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
