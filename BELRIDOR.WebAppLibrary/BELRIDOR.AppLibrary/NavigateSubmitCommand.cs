/*
 * A Command subclass whose constructor only sets its caption text.
 */
namespace BELRIDOR.AppLibrary
{
    public class NavigateSubmitCommand : Command
    {
        public NavigateSubmitCommand() : base()
        {
            Text = "Submit";
        }
    }
}
