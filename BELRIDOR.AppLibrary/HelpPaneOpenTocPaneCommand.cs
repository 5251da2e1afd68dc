/*
 * Specializes HelpPaneOpenPaneCommand for the pane named by PaneNames.HelpTocPaneName, captioned
 * Contents, with the chord text Ctrl+F1, T.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpPaneOpenTocPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenTocPaneCommand() : base()
        {
            InputGestureText = "Ctrl+F1, T";
            Text = "Contents";
            Argument = PaneNames.HelpTocPaneName;
        }
    }
}
