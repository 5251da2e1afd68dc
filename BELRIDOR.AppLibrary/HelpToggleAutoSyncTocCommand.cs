/*
 * A checkable menu command labelled "Auto-sync TOC", with no behaviour of its own here.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class HelpToggleAutoSyncTocCommand : Command
	{
		public HelpToggleAutoSyncTocCommand()
		{
			IsCheckable = true;
			Text = "Auto-sync TOC";
		}


	}
}
