/*
 * Declares a command that passes WPF's ApplicationCommands.Redo to its base and sets display text.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditRedoCommand : Command
    {
        public EditRedoCommand()
            : base(ApplicationCommands.Redo)
        {
            Text = "Redo";
        }
    }
}
