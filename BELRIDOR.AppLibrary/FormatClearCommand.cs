namespace BELRIDOR.AppLibrary
{
    /// <summary> 
    /// Clear the character formatting of the selected text.
    /// </summary> 
    public class FormatClearCommand : Command
    {
        /// <summary>
        /// Creates a new instance of a FormatClearCommand.
        /// </summary>
        public FormatClearCommand()
        {
            // This uses the parameterless base constructor, unlike commands that wrap an
            // EditingCommands entry.
            Text = "Clear Format";
        }
    }
}
