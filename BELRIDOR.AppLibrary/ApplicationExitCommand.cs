/*
 * Defines the menu command that is shown as "Exit".
 */
namespace BELRIDOR.AppLibrary {
	public class ApplicationExitCommand: Command {
		public ApplicationExitCommand ()
		{
			Text = "Exit";
		}
	}
}
