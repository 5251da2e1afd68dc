/*
 * Builds a command for one help topic, taking its label and tooltip from the URL's title.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpOpenThisTopicCommand : Command
    {
        public HelpOpenThisTopicCommand(IUrl url)
            : base(url)
        {
            Text = url.Title;
            ToolTip = "Open the topic {0}".Fmt(url.Title);

        }
    }
}
