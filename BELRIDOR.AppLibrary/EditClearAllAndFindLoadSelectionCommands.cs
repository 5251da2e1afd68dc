/*
 * Defines two edit commands: Clear All, and Load Find Selection, which shows the Ctrl+Shift+F
 * gesture text.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public class EditClearAllCommand: Command {
		public EditClearAllCommand ()
		{
			Text = "Clear All";
		}
	}
	
	public class EditFindLoadSelectionCommand: Command {
		public EditFindLoadSelectionCommand ()
		{
			Text = "Load Find Selection";
			InputGestureText = "Ctrl+Shift+F";
		}
	}
}
