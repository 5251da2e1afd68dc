/*
 * Pane commands that differ only in what their constructors assign: a display Text, and for some a
 * PaneContainerStyle passed to the base class or a pane name stored in Argument.
 */
namespace BELRIDOR.AppLibrary
{
    public class PaneToggleFloatingGroupCommand : Command
    {
        public PaneToggleFloatingGroupCommand( )
        {
            this.Text = "Float Group";
        }
    }

    public class PaneStyleTabTopCommand : PaneStyleBaseCommand
    {
        public PaneStyleTabTopCommand( )
            : base( PaneContainerStyle.Tab )
        {
            this.Text = "Tabs at the Top";
        }
    }

    public class PaneOpenChangeHistoryPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenChangeHistoryPaneCommand( )
        {
            this.Text = "Change History Window";
            // The two open-pane commands share a base class and differ in the pane name put in
            // Argument.
            this.Argument = PaneNames.ChangeHistoryPaneName;
        }
    }

    public class PaneOpenPropertiesPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenPropertiesPaneCommand( )
        {
            this.Text = "Properties";
            this.Argument = PaneNames.PropertiesPaneName;
            // Of the pane commands here, only this one sets InputGestureText, a two-step chord:
            // Ctrl+W, then P.
            this.InputGestureText = "Ctrl+W, P";
        }
    }
}
