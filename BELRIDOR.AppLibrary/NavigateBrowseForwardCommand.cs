/*
 * Wraps the WPF NavigationCommands.BrowseForward routed command by passing it to the base
 * constructor, and sets the text "Forward".
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// NavigateBrowseForwardCommand
    /// </summary>

    public class NavigateBrowseForwardCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public NavigateBrowseForwardCommand() : base(NavigationCommands.BrowseForward)
        {
            Text = "Forward";
        }
    }
}
