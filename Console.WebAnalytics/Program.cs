/*
 * Entry point that creates the web analytics console application and hands the command-line
 * arguments to its Run method.
 */
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.ConsoleLibrary;

namespace Console.WebAnalytics
{
	class CopyProjectResourcesMain
	{
		[STAThread]
		static void Main(string[] args)
		{
			WebAnalyticsConsoleApplication app = new WebAnalyticsConsoleApplication();
			app.Run(args);
		}
	}
}
