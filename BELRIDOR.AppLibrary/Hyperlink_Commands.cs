/*
 * Command labelled "Insert Hyperlink..." with the gesture text "Ctrl+K".
 */
using System.Windows;


namespace BELRIDOR.AppLibrary
{
    public class HyperlinkInsertCommand : Command
    {
        public HyperlinkInsertCommand()
        {
            this.Text = "Insert Hyperlink...";
            this.InputGestureText = "Ctrl+K";
        }
    }
}
