/*
 * Declares a command whose only setup is its display text.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditOpenCommand : Command
    {
        public EditOpenCommand()
        {
            Text = "Open";
        }
    }
}
