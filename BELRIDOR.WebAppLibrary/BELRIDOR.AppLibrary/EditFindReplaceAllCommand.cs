/*
 * A Command subclass whose constructor only sets its caption and displayed shortcut text.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditFindReplaceAllCommand : Command
    {
        public EditFindReplaceAllCommand()
        {
            Text = "Replace All";
            InputGestureText = "Ctrl+Shift+F3";
        }
    }
}
