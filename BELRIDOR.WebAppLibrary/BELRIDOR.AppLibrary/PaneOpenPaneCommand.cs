/*
 * Declares two abstract command bases with empty protected constructors; the help variant derives
 * from the general pane-opening one.
 */
namespace BELRIDOR.AppLibrary
{
    public abstract class  PaneOpenPaneCommand : Command
    {
        protected PaneOpenPaneCommand()
        {
            
        }


    }


    public abstract class HelpPaneOpenPaneCommand : PaneOpenPaneCommand
    {
        protected HelpPaneOpenPaneCommand()
        {

        }

    }

}
