/*
 * Defines a file-new command that differs from the default only by showing the text "New Query".
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class FileNewQueryCommand : FileNewDefaultCommand
    {
        public FileNewQueryCommand()
        {
            Text = "New Query";
        }
    }
}
