/*
 * Specializes HelpPaneOpenPaneCommand so that Argument selects the pane named by
 * PaneNames.HelpIndexResultsPaneName, captioned Index Results with the chord text Ctrl+F1, J.
 */
using System;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpPaneOpenIndexResultsPaneCommand : HelpPaneOpenPaneCommand
    {
        public HelpPaneOpenIndexResultsPaneCommand() : base()
        {
            InputGestureText = "Ctrl+F1, J";
            Text = "Index Results";
            Argument = PaneNames.HelpIndexResultsPaneName;
        }
    }
}
