/*
 * Declares a Pin command. Its static GenerateNew property constructs and returns a new instance on
 * every read rather than caching one.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneTogglePinnedPaneOrGroupCommand : Command
    {
        static public PaneTogglePinnedPaneOrGroupCommand GenerateNew { get { var c1 = new PaneTogglePinnedPaneOrGroupCommand(); return c1; } }

        public PaneTogglePinnedPaneOrGroupCommand()
        {
            Text = "Pin";
        }
    }
}
