namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// DebugReportBugCommand
    /// </summary>

    public class DebugReportBugCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public DebugReportBugCommand()
        {
            // This constructor sets nothing but the display text on the base Command.
            this.Text = "Report a bug";
        }
    }
}
