/*
 * A command captioned to throw a command exception; its constructor sets only the text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugThrowCommandExceptionCommand : Command
		{
		public DebugThrowCommandExceptionCommand()
			{
			Text = "Throw a 'command' exception";
			}
		}
	}
