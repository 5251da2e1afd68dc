/*
 * Declares a command that passes WPF's ApplicationCommands.Undo to its base and sets display text.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditUndoCommand : Command
    {
        public EditUndoCommand()
            : base(ApplicationCommands.Undo)
        {
            Text = "Undo";
        }
    }
}
