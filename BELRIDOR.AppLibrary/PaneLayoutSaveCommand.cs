/*
 * A command for saving the window layout. The constructor only sets its label.
 */
using gfd = BELRIDOR.FoundationLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneLayoutSaveCommand : Command
    {
        public PaneLayoutSaveCommand()
        {
            Text = "Save Window Layout";
        }
    }
}
