/*
 * Declares the Open Exception command. The constructor sets its display text and does no other
 * setup.
 */
using System;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// OpenExecptionCommand
    /// </summary>

    public class MiscOpenExceptionCommand : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MiscOpenExceptionCommand()
        {
            Text = "Open Exception";
        }
    }
}
