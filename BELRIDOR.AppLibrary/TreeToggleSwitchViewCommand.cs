/*
 * Command whose Text and CheckedText offer switching between list and tree views.
 */
namespace BELRIDOR.AppLibrary {
	public class TreeToggleSwitchViewCommand: Command {
		public TreeToggleSwitchViewCommand() {
			Text = "Switch to list view"; 
			CheckedText = "Switch to tree view";
		}
	}
}
