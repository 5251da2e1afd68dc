/*
 * Menu command for sending a file as an e-mail attachment, with a generic label or one naming a
 * given url.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    /// <summary>Command. Menu handler for the Send file as e-mail attachment.</summary>
    public class FileSendSelectedToEmailRecipientCommand : Command
    {
        /// <summary>Constructor</summary>
        public FileSendSelectedToEmailRecipientCommand()
        {
            Text = "E-mail Recipient";
        }

        public FileSendSelectedToEmailRecipientCommand(IUrl arg):base(arg)
        {
            // The url becomes the base argument, and its TitleOrName fills both the label and the
            // tooltip.
            Text = "E-mail {0}".Fmt(arg.TitleOrName);
            ToolTip = "Send {0} to e-mail recipient".Fmt(arg.TitleOrName);;
        }
    }

}
