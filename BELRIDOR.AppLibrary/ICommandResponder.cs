/*
 * A contract to take a command context and answer with a bool, and to give a first responder.
 */
namespace BELRIDOR.AppLibrary
	{
	public interface ICommandResponder
		{
		bool OnCommand(CommandContext cc);
		object GetFirstResponder();
		}
	}
