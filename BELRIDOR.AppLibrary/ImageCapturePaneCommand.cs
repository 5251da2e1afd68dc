/*
 * Declares the Capture Pane command. Its constructor sets only the display text, and nothing else
 * is overridden.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// ImageCapturePaneCommand
    /// </summary>

    public class ImageCapturePaneCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ImageCapturePaneCommand()
        {
            Text = "Capture Pane...";
        }
    }
}
