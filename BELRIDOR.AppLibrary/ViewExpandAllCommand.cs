using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Expands all the collapsed elements in the active page in the active workspace.
    /// </summary>
    public class ViewExpandAllCommand : Command
    {
        /// <summary>
        /// Creates a new instance of a ViewExpandAllCommand.
        /// </summary>
        public ViewExpandAllCommand()
        {
            Text = "Expand All";
            // The tooltip repeats the label in sentence case, so change the two together to keep
            // them matching.
            ToolTip = "Expand all";
        }
    }
}
