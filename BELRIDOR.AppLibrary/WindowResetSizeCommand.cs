/*
 * A command for resetting the window size. Its constructor only sets the label and leaves all
 * other behavior to the Command base.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;
using gfd = BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace BELRIDOR.AppLibrary
{
    public class WindowResetSizeCommand : Command
    {
        public WindowResetSizeCommand()
        {
            Text = "Reset Window Size";
        }
    }
}
