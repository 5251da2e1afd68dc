/*
 * Command that carries only the label "Close"; no command binding or icon is set here.
 */
namespace BELRIDOR.AppLibrary
{
    public class TreeCloseBookCommand : Command
    {
        public TreeCloseBookCommand()
        {
            Text = "Close";
        }
    }
}
