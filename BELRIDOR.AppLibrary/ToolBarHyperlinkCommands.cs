/*
 * Defines the hyperlink Browse command, whose constructor sets only its Text.
 */
namespace BELRIDOR.AppLibrary
{
    public class HyperlinkBrowseCommand : Command
    {
        public HyperlinkBrowseCommand()
        {
            this.Text = "Browse...";
        }
    }
}
