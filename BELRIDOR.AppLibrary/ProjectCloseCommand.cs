/*
 * Defines the menu command labeled "Close Project".
 */
namespace BELRIDOR.AppLibrary {
	public class ProjectCloseCommand: Command {
		public ProjectCloseCommand ()
		{
			Text = "Close Project";
		}
	}
}
