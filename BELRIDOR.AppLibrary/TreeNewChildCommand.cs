/*
 * A command that sets only its label, "New Child", here.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;

    public class TreeNewChildCommand : Command
    {
        public TreeNewChildCommand()
        {
            this.Text = "New Child";
        }
    }
}
