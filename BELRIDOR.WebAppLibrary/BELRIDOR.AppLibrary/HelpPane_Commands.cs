using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELRIDOR.AppLibrary
{
    public class HelpPaneOpenTopicPaneCommand : HelpPaneOpenPaneCommand
        {
        public HelpPaneOpenTopicPaneCommand()
            {
            InputGestureText = "Ctrl+F1, W";

            Text = "Help Topic";
            Argument = PaneNames.HelpTopicPaneName;
            }
        }

#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class HelpPaneOpenIndexResultsPaneCommand : HelpPaneOpenPaneCommand
        {
        public HelpPaneOpenIndexResultsPaneCommand()
            {
            InputGestureText = "Ctrl+F1, J";

            Text = "Index Results";
            Argument = PaneNames.HelpIndexResultsPaneName;
            } 

        }  // class
#endif

    }  // namespace
