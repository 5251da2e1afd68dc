/*
 * Command labeled with the given title, carrying the Pane as its argument.
 */
namespace BELRIDOR.AppLibrary
	{
	public class WindowActiveThisPaneCommand : Command
		{
		public WindowActiveThisPaneCommand(Pane e, string title)
			{
			Text = title;
			Argument = e;
			}
		}
	}
