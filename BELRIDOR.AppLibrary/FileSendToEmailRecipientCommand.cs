using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// SendToEmailRecipientCommand
    /// </summary>

    public class FileSendToEmailRecipientCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileSendToEmailRecipientCommand()
        {
            // Without a target URL the label stays generic.
            Text = "E-mail Recipient";
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="arg"> Url to command is to do something with.</param>
        public FileSendToEmailRecipientCommand(IUrl arg) : base(arg, false)
        {
            Text = "E-mail {0}".Fmt(arg.TitleOrName);
            ToolTip = "Send {0} to e-mail recipient".Fmt(arg.TitleOrName);
        }
    }
}
