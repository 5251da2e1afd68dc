/*
 * Command labelled "Pin Window", built with the base constructor that takes no arguments.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class PaneTogglePinnedCommand : Command
    {
        public PaneTogglePinnedCommand()
            : base()
        {
            this.Text = "Pin Window";
        }
    }
}
