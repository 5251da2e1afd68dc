/*
 * Declares a checkable command that passes WPF's ApplicationCommands.Replace to its base, with
 * display text and Ctrl+H shortcut text.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditFindReplaceCommand : Command
    {
        public EditFindReplaceCommand()
            : base(ApplicationCommands.Replace)
        {
            IsCheckable = true;
            Text = "Replace";
            InputGestureText = "Ctrl+H";
        }
    }
}
