using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Registers the icons for RALRAREX files
	/// </summary>
	public class WebAnalyticsIconInstaller : FileIconInstaller
	{
		/// <summary>
		/// Creates an instance of the application icon installer
		/// </summary>
		public WebAnalyticsIconInstaller()
		{
		}

		/// <summary>
		/// Registers the icons of the application
		/// </summary>
		protected override void Register1()
		{
			// Base icons are registered first, then the three Ralrarex query, server and archive
			// extension lists.
			base.Register1();
			// All three file types are registered under the same category.
			const int cat = 1;
			RegisterFileExtensionIconAndOpenHandlerList(cat, FileExtensions.RalrarexAnalyticsQuery.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(cat, FileExtensions.RalrarexAnalyticsServer.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(cat, FileExtensions.RalrarexAnalyticsArchive.Extensions);
		}
	}
}
