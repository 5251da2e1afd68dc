/*
 * Opens the help search pane by giving the base pane-opening command the search pane's name as its
 * argument.
 */
using gfd = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpPaneOpenSearchPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenSearchPaneCommand()
        {
            InputGestureText = "Ctrl+F1, S";
            Text = "Search";

            Argument = PaneNames.HelpSearchPaneName;
        }
    }
}
