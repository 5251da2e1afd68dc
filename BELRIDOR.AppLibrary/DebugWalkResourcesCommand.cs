/*
 * Command labeled "Walk Resources", with no other setup.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugWalkResourcesCommand : Command
		{
		public DebugWalkResourcesCommand()
			{ Text = "Walk Resources"; }
		}
	}
