/*
 * Wraps the WPF ApplicationCommands.Find routed command as a checkable Find command with Ctrl+F
 * gesture text.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditFindCommand : Command
    {
        public EditFindCommand() : base(ApplicationCommands.Find)
        {
            IsCheckable = true;
            Text = "Find";
            InputGestureText = "Ctrl+F";
        }
    }
}
