/*
 * A New File... command with Ctrl+N displayed as its shortcut text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class FileNewCommand : Command
		{
		public FileNewCommand()
			{
			Text = "New File...";
			InputGestureText = "Ctrl+N";
			}
		}
	}
