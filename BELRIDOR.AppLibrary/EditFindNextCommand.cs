/*
 * Declares a command with display text and F3 as its shortcut text.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditFindNextCommand : Command
    {
        public EditFindNextCommand()
        {
            Text = "Find Next";
            InputGestureText = "F3";
        }
    }
}
