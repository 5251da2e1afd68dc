using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// OpenHelpIndexPaneCommand
    /// </summary>

    public class HelpPaneOpenIndexPaneCommand : HelpPaneOpenPaneCommand
    {
        /// <summary>
        /// Sets the text, the gesture text and an Argument taken from PaneNames.HelpIndexPaneName.
        /// Everything else is inherited.
        /// </summary>
        public HelpPaneOpenIndexPaneCommand()
        {
            InputGestureText = "Ctrl+F1, I";
            Text = "Index";
            Argument = PaneNames.HelpIndexPaneName;
        }
    }
}
