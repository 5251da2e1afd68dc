/*
 * A menu command labelled "Open XAML", with no behaviour of its own here.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class WindowOpenXamlCommand : Command
	{
		public WindowOpenXamlCommand()
		{
			Text = "Open XAML";
		}
	}
	
}
