/*
 * Registers the icon and open handler for the RalrarexGAStudioQuery extensions under file type
 * index 1. This runs after the base class's own Register1 work.
 */
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using System.Windows;

namespace BELRIDOR.WebAnalyticsLibrary
{
	#region GAStudioIconInstaller

	public class GAStudioIconInstaller : FileIconInstaller
	{
		protected override void Register1()
		{
			base.Register1();

			int iFileTypeIndex = 1;

			RegisterFileExtensionIconAndOpenHandlerList(iFileTypeIndex, FoundationLibrary.FileExtensions.RalrarexGAStudioQuery.Extensions);
		}
	}

	#endregion
}
