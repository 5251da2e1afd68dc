using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
{
    // This command can be used to open an instance of the "Error List" pane

    public class PaneOpenErrorListPaneCommand : PaneOpenPaneCommand
    {

        /// <summary>
        /// Passes a null tab.
        /// </summary>
        public PaneOpenErrorListPaneCommand() : this(null) { }

        public PaneOpenErrorListPaneCommand(string tab) 
        {
            //
            // A tab specific for the instance
            //

            Argument = tab;
            Text = "Error List Window";
            // This assignment replaces the tab, so Argument always ends as ErrorListPaneName.
            Argument = PaneNames.ErrorListPaneName;
        }
    }
}
