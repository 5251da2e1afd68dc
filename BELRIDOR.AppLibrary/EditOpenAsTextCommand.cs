/*
 * Declares a command whose constructor sets only its display text.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditOpenAsTextCommand : Command
    {
        public EditOpenAsTextCommand()
        {
            Text = "Open as Text";
        }
    }
}
