/*
 * Declares the Save All command. Its constructor sets only the display text and the Ctrl+Shift+S
 * gesture text.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// FileSaveAllCommand
    /// </summary>

    public class FileSaveAllCommand : Command
    {
        public FileSaveAllCommand()
        {
            Text = "Save All";
            InputGestureText = "Ctrl+Shift+S";
        }
        
    }
}
