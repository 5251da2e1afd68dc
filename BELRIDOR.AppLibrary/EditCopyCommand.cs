/*
 * A copy command that wraps the built-in WPF ApplicationCommands.Copy routed command and labels it
 * Copy.
 */
using fdn = BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class EditCopyCommand : Command
    {
        public EditCopyCommand()
            : base(ApplicationCommands.Copy)
        {
            Text = "Copy";
        }
    }
}
