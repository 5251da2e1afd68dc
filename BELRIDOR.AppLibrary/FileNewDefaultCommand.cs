namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// FileNewDefaultCommand
    /// </summary>
    public class FileNewDefaultCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public FileNewDefaultCommand()
        {
            // Sets only the display text. The rest comes from Command.
            this.Text = "New File";
        }
    }
}
