/*
 * Declares the Remove Hyperlink command. Its constructor sets only the display text and adds no
 * behaviour.
 */
namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// HyperlinkRemoveCommand
    /// </summary>

    public class HyperlinkRemoveCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public HyperlinkRemoveCommand()
        {
            this.Text = "Remove Hyperlink";
        }
    }
}
