/*
 * A Command subclass whose only customisation is setting its Text to "Open" in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TreeOpenBookCommand : Command
    {
        public TreeOpenBookCommand()
            : base()
        {
            Text = "Open";
        }
    }
}
