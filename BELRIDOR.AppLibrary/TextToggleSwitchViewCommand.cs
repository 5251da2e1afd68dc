/*
 * Toggle command whose Text and CheckedText each name the view it switches to.
 */
namespace BELRIDOR.AppLibrary {
	public class TextToggleSwitchViewCommand: Command {
		public TextToggleSwitchViewCommand() {
			Text = "Switch to preview"; 
			CheckedText = "Switch to edit view";
		}
	}
}
