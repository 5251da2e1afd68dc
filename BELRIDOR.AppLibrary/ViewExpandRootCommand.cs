/*
 * Declares the Expand Top command with its caption and tooltip, adding no behaviour of its own.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ViewExpandRootCommand : Command
    {
        public ViewExpandRootCommand()
        {
            Text = "Expand Top";
			ToolTip = "Expand top items";
        }
    }
}
