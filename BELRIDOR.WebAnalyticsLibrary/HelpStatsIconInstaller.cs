/*
 * Registers, after the base Register1 work, the icon and open handler under file type index 1 for
 * two extension lists: RalrarexHelpStatsQuery and then RalrarexHelpStatsServer.
 */
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	#region HelpStatsIconInstaller

	public class HelpStatsIconInstaller : FileIconInstaller
	{
		protected override void Register1()
		{
			base.Register1();

			int iFileTypeIndex = 1;

			RegisterFileExtensionIconAndOpenHandlerList(iFileTypeIndex, FoundationLibrary.FileExtensions.RalrarexHelpStatsQuery.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(iFileTypeIndex, FoundationLibrary.FileExtensions.RalrarexHelpStatsServer.Extensions);          
		}
	}

	#endregion

}
