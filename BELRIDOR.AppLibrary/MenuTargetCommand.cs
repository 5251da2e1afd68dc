/*
 * Defines the menu labeled "Target".
 */
namespace BELRIDOR.AppLibrary {
	public class MenuTargetCommand: MenuCommand {
		public MenuTargetCommand ()
		{
			Text = "Target";
		}
	}
}
