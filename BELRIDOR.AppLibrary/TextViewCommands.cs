/*
 * Commands for inserting a table column to the right and for capturing the top window together
 * with its chrome.
 */
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class TableInsertColumnToTheRightCommand : Command
    {
        public TableInsertColumnToTheRightCommand()
        {
            this.Text = "Insert Column (Right)";
        }
    }

    public class ImageCaptureTopWindowChromeCommand : Command
    {
        public ImageCaptureTopWindowChromeCommand()
        {
            Text = "Capture Top Window with Chrome...";
        }
    }
}
