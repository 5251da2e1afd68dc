/*
 * Command bound to WPF's EditingCommands.ToggleBullets, shown as checkable with the label
 * "Bullets".
 */
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    public class FormatListToggleBulletsCommand : Command
    {
        public FormatListToggleBulletsCommand() : base(EditingCommands.ToggleBullets)
        {
            IsCheckable = true;
            Text = "Bullets";
        }
    }
}
