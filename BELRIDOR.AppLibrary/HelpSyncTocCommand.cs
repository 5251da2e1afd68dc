/*
 * Non-checkable command labeled "Find in TOC".
 */
namespace BELRIDOR.AppLibrary
	{
	public class HelpSyncTocCommand : Command
		{
		public HelpSyncTocCommand()
			{
			IsCheckable = false;
			Text = "Find in TOC";
			}
		}
	}
