/*
 * Configures a send-to command for Internet Explorer. Argument holds the executable path that
 * Registry.GetApplicationPath returns for iexplore.exe, and Argument2 holds the IUrl passed in,
 * which the parameterless constructor leaves null.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FileSendToInternetExplorerCommand : FileSendToCommand
    {
        public FileSendToInternetExplorerCommand() : this(null) { }
        public FileSendToInternetExplorerCommand(IUrl arg2) 
            : base()
        {
            ToolTip = "Send document to Internet Explorer";
            Text = "Send to Internet Explorer";
            Argument = Registry.GetApplicationPath("iexplore.exe");
            Argument2 = arg2;
        }
    }
}
