/*
 * Specializes the help pane opener for the favorites pane: Argument carries
 * PaneNames.HelpFavoritesPaneName, and Ctrl+F1, F is shown as its chord.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpPaneOpenFavoritesPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenFavoritesPaneCommand()
            : base()
        {
            InputGestureText = "Ctrl+F1, F";
            Text = "Favorites";
            Argument = PaneNames.HelpFavoritesPaneName;
        }
    }
}
