/*
 * A menu command whose label is "Windows" passed through the Ellipses extension.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class WindowManageWindowsCommand : Command
	{
		public WindowManageWindowsCommand()
		{
			Text = "Windows".Ellipses();
		}
	}
}
