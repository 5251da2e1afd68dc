using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    //*******************************HelpPaneOpenPaneCommand*****************************
    /// <summary>
    /// Base class for commands that open a pane.  This implementation is for panes
    /// in the HelpPane set.
    /// </summary>
    public abstract class HelpPaneOpenPaneCommand : PaneOpenPaneCommand
    {
        // ******************Constructors********************
        /// <summary>Call the base class</summary>
        protected HelpPaneOpenPaneCommand(){}

    }

    //*******************************HelpPaneOpenContextHelpPaneCommand*****************************
    /// <summary>Command that opens the context help pane</summary>
    public class HelpPaneOpenContextHelpPaneCommand : HelpPaneOpenPaneCommand
    {
        // ******************Constructors********************
        /// <summary>Set the text, shortcut and pane name</summary>
        public HelpPaneOpenContextHelpPaneCommand()
        {
            // The base constructors set nothing, so all of this command's text, gesture and
            // argument are configured here.
            InputGestureText = "F1";
            Text = "Context Help";
            // The argument is the pane name taken from PaneNames, and it selects which pane this
            // command opens.
            Argument = PaneNames.HelpContextHelpPaneName;
        }
    }

}
