/*
 * A refresh command that wraps NavigationCommands.Refresh, labelled Refresh with F5 shown as its
 * shortcut text.
 */
using fdn = BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class ViewRefreshCommand : Command
    {
        public ViewRefreshCommand()
            : base(NavigationCommands.Refresh)
        {
            Text = "Refresh";
            InputGestureText = "F5";
        }
    }
}
