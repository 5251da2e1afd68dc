/*
 * Declares the Save To command, which sets only its display text.
 */
namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// FileSaveToCommand
    /// </summary>

    public class FileSaveToCommand : Command
    {
        public FileSaveToCommand()
        {
            Text = "Save To...";
        }
    }
}
