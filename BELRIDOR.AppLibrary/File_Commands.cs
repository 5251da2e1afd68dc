/*
 * Print command built on ApplicationCommands.Print, with the "Print..." label, icon-only display
 * and the gesture text "Ctrl+P".
 */
using System.Windows;
using System.Windows.Input;


namespace BELRIDOR.AppLibrary
{
    public class FilePrintCommand : Command
    {
        public FilePrintCommand()
            : base(ApplicationCommands.Print)
        {
            this.Text = "Print...";
            this.InputGestureText = "Ctrl+P";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
