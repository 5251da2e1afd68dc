using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	public class StatisticsIconInstaller : FileIconInstaller
	{
		public StatisticsIconInstaller()
			: base()
		{
		}

		protected override void Register1()
		{
			// Base registrations run first, then the statistics extensions are added.
			base.Register1();
			// Query and server extensions share this same icon resource.
			var resID = 1; // The resource id of a file type icon (usually the default resource from the exe)
			RegisterFileExtensionIconAndOpenHandlerList(resID, FileExtensions.RalrarexStatisticsQuery.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(resID, FileExtensions.RalrarexStatisticsServer.Extensions);
		}

	}
}
