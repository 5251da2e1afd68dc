/*
 * Declares a command whose constructor only sets its display text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugLaunchDebuggerCommand : Command
		{
		public DebugLaunchDebuggerCommand()
			{ Text = "Launch Debugger"; }
		}
	}
