namespace BELRIDOR.AppLibrary
{
    /// <summary>Close all documents without prior verification</summary>
    public class WindowCloseAllCommand : Command
    {
        /// <summary>Constructor</summary>
        public WindowCloseAllCommand()
        {
            // Only the menu text is set here. No closing behavior is defined in this class.
            Text = "Close All Documents...";
        }
    }
}
