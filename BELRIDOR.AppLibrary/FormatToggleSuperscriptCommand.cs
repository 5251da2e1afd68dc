using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
{
    /// <summary> 
    /// Toggle whether the selected text is formatted with superscript character formatting.
    /// </summary> 
    public class FormatToggleSuperscriptCommand : Command
    {
        /// <summary>
        /// Creates a new instance of a FormatToggleSuperscriptCommand.
        /// </summary>
        public FormatToggleSuperscriptCommand()
            : base(EditingCommands.ToggleSuperscript)
        {
            // It is checkable because the wrapped EditingCommands.ToggleSuperscript switches a
            // state on and off, and the item should show which.
            IsCheckable = true;
            Text = "Superscript";
            IconLabelRelationship = AppLibrary.IconLabelRelationship.Icon;
        }
    }
}
