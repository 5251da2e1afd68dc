/*
 * Declares a command that is marked checkable and given its display text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugToggleAllowDeveloperUiCommand : Command
		{
		public DebugToggleAllowDeveloperUiCommand()
			{
			IsCheckable = true;
			Text = "Allow Developer UI";
			}
		}
	}
