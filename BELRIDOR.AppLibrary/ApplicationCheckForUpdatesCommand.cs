/*
 * Sets the text and tooltip of the check-for-updates command; the parameterless constructor passes
 * a null UpdateFile to the base Command.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ApplicationCheckForUpdatesCommand : Command
    {
        #region Create
        public ApplicationCheckForUpdatesCommand()
            : this(null)
        {
        }

        public ApplicationCheckForUpdatesCommand(UpdateFile file)
            : base(file)
        {
            Text = "Check for Updates".Ellipses();
            ToolTip = "Check for a new version of {0}".Fmt(GlobalVariables.ProgramTitle).Ellipses();
        }

        #endregion
    }
}
