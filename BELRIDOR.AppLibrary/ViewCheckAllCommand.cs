/*
 * Sets "Check all" as this command's normal text and "Uncheck all" as its CheckedText.
 */
namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// CheckUncheckAllCommand
    /// </summary>

    public class ViewCheckAllCommand : Command
    {
        public ViewCheckAllCommand()
        {
            this.Text = "Check all";
            this.CheckedText = "Uncheck all";
        }
    }
}
