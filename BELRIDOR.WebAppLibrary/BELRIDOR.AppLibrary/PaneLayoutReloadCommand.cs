/*
 * Defines a parameterless command that sets only its display text for reloading the window layout.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneLayoutReloadCommand : Command
    {
        public PaneLayoutReloadCommand()
        {
            Text = "Reload Window Layout...";
        }
    }
}
