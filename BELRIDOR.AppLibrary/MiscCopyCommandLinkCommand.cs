namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Plain command that sets only its caption; this class defines no handler.
    /// </summary>
    public class MiscCopyCommandLinkCommand : Command
    {
        public MiscCopyCommandLinkCommand()
        {
            Text = "Copy Link to Last Command";
        }
    }
}
