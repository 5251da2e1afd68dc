/*
 * A Command subclass that only sets its caption and displayed shortcut.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditSelectAllCommand : Command
    {
        public EditSelectAllCommand()
        {
            Text = "Select All";
            InputGestureText = "Ctrl+A";
        }
    }
}
