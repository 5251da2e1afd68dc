/*
 * Command labeled "Undo", with no other setup.
 */
namespace BELRIDOR.AppLibrary
	{
	public class EditUndoSequenceCommand : Command
		{
		public EditUndoSequenceCommand()
			{ Text = "Undo"; }
		}
	}
