/*
 * A checkable menu command labelled "Enable Tooltips", with no behaviour of its own here.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class HelpToggleToolTipsCommand : Command
	{
		public HelpToggleToolTipsCommand()
		{
			IsCheckable = true;
			Text = "Enable Tooltips";
		}

	
	}
}
