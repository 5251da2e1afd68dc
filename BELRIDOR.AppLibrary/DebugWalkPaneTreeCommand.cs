/*
 * Declares a command whose constructor sets nothing but its display text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugWalkPaneTreeCommand : Command
		{
		public DebugWalkPaneTreeCommand()
			{ Text = "Walk Pane Tree"; }
		}
	}
