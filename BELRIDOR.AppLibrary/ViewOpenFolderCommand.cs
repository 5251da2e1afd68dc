/*
 * Declares the folder-open command. Its constructor sets only the short display text "Open".
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// OpenFolderCommand
    /// </summary>
    public class ViewOpenFolderCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewOpenFolderCommand()
        {
            this.Text = "Open";
        }
    }
}
