/*
 * Specializes PaneOpenPaneCommand for the find pane, captioned Find and Replace Window, with
 * Argument set to PaneNames.FindPaneName.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneOpenFindPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenFindPaneCommand()
            : base()
        {
            Text = "Find and Replace Window";
            Argument = PaneNames.FindPaneName;
        }
    }
}
