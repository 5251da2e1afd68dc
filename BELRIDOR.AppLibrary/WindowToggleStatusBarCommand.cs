/*
 * Checkable "Status Bar" command whose tooltip says it shows or hides the bar.
 */
namespace BELRIDOR.AppLibrary
	{
	public class WindowToggleStatusBarCommand : Command
		{
		public WindowToggleStatusBarCommand()
			{
			IsCheckable = true;
			Text = "Status Bar";
			ToolTip = "Show/Hide the Status Bar";
			}
		}
	}
