/*
 * Declares a command that passes WPF's ApplicationCommands.Paste to its base and sets display
 * text.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditPasteCommand : Command
    {
        public EditPasteCommand()
            : base(ApplicationCommands.Paste)
        {
            Text = "Paste";
        }
    }
}
