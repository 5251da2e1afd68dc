using System.Windows.Input;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.AppLibrary
{
  ///<summary>
  /// A command that refreshes the page in view
  ///</summary>
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class ViewRefreshCommand : Command
    {
        ///<summary>
        /// A command that refreshes the page in view
        ///</summary>
        public ViewRefreshCommand()
            : base(NavigationCommands.Refresh)
        {
            this.Text = "Refresh";
            this.InputGestureText = "F5";
        }
    }
#endif

    ///<summary>
    /// A command that floats/unfloats the active pane into its own windows
    ///</summary>
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class PaneToggleFloatingGroupCommand:Command
    {
        ///<summary>
        /// A command that floats/unfloats the active pane into its own windows
        ///</summary>
        public PaneToggleFloatingGroupCommand()
        {
            this.Text = "Float Group";
        }
    }
#endif
    ///<summary>
    /// A command that styles all the panes in the pane container as tabs at the bottom of the pane container
    ///</summary>
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class PaneStyleTabBottomCommand: PaneStyleBaseCommand
    {
        ///<summary>
        /// A command that styles all the panes in the pane container as tabs at the bottom of the pane container
        ///</summary>
        public PaneStyleTabBottomCommand()
            : base(PaneContainerStyle.BottomTab)
        {
            this.Text = "Tabs at the Bottom";
        }
    }
#endif
    ///<summary>
    /// A command that styles all the panes in the pane container as accordions which auto animate closed when open
    ///</summary>
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class PaneStyleAutoAccordionCommand: PaneStyleBaseCommand
    {
        ///<summary>
        /// A command that styles all the panes in the pane container as accordions which auto animate closed when open
        ///</summary>
        public PaneStyleAutoAccordionCommand()
            : base(PaneContainerStyle.AutoAccordion)
        {
            this.Text = "Auto Accordion";
        }
    }
#endif

    ///<summary>
    /// A command that opens the standard about pane
    ///</summary>
    public class PaneOpenAboutPaneCommand:PaneOpenPaneCommand
    {
        ///<summary>
        /// A command that opens the standard about pane
        ///</summary>
        public PaneOpenAboutPaneCommand()
        {
            this.Text = "About " + GlobalVariables.ProgramShortTitle;
            this.Argument = PaneNames.AboutPaneName;
        }
    }

    ///<summary>
    /// A teh standard help command
    ///</summary>
#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
    public class MenuHelpCommand:MenuCommand
    {
        ///<summary>
        /// A teh standard help command
        ///</summary>
        public MenuHelpCommand()
        {
            this.Text = "Help";
        }
    }
#endif
}
