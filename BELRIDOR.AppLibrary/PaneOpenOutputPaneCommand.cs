/*
 * Specializes PaneOpenPaneCommand for the output pane, captioned Messages Window, with Argument
 * set to PaneNames.OutputPaneName; the parameterless constructor passes a null tab.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class PaneOpenOutputPaneCommand : PaneOpenPaneCommand
    {
        public PaneOpenOutputPaneCommand() : this(null){ }
        public PaneOpenOutputPaneCommand(string tab)
            : base()
        {
            this.Argument = tab;
            Text = "Messages Window";
            Argument = PaneNames.OutputPaneName;
        }
    }
}
