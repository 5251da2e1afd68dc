/*
 * Defines a menu command that asks the user to check for personal updates from tech support,
 * handing an optional update file to the base Command.
 */
using fdn = BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Security.Cryptography;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ApplicationCheckForPrivateUpdatesCommand : Command
    {
        #region Create
        /// <summary>
        /// The parameterless form passes a null file to the second constructor.
        /// </summary>
        public ApplicationCheckForPrivateUpdatesCommand()
            : this(null)
        {
        }

        public ApplicationCheckForPrivateUpdatesCommand(UpdateFile file)
            : base(file)
        {
            Text = "Check for personal updates from Tech Support".Ellipses();
            ToolTip = "Check for personal updates sent to you from {0} Tech Support".Fmt(GlobalVariables.CompanyShort).Ellipses();
        }

        #endregion
    }
}
