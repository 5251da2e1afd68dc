/*
 * A save command that sets its label and shows Ctrl+S as its shortcut text.
 */
using gfd = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FileSaveCommand : Command
    {

        public FileSaveCommand()
        {
            Text = "Save";
            InputGestureText = "Ctrl+S";
        }

    }
}
