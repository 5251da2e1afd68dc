/*
 * Declares a command that sets only its display text and passes no base command.
 */
namespace BELRIDOR.AppLibrary
	{
	public class EditRedoSequenceCommand : Command
		{
		public EditRedoSequenceCommand()
			{ Text = "Redo"; }
		}
	}
