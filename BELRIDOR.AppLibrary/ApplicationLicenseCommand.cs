using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Opens the license panel.
    /// </summary>
    public class ApplicationLicenseCommand : Command
    {

        /// <summary>
        /// Creates a new instance of an ApplicationLicenseCommand.
        /// </summary>
        public ApplicationLicenseCommand()
        {
            // The label's suffix comes from the Ellipses() helper, while other commands write
            // their suffix into the literal.
            Text = "License".Ellipses();
        }
    }
}
