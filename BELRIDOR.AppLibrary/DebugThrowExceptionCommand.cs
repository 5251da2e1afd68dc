/*
 * Declares a debug command whose constructor sets only its display text. It adds nothing else to
 * Command.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// DebugThrowExceptionCommand
    /// </summary>

    public class DebugThrowExceptionCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public DebugThrowExceptionCommand()
        {
            this.Text = "Throw an exception";
        }
    }
}
