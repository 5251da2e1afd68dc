/*
 * Declares a command whose constructor only sets its display text.
 */
namespace BELRIDOR.AppLibrary
{
    public class FileReloadCommand : Command
    {

        public FileReloadCommand()
        {
            Text = "Reload";
        }

    }
}
