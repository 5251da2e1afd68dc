/*
 * A command that opens a help topic, taking its label and tooltip from the given URL's title.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;
using gfd = BELRIDOR.FoundationLibrary;
using System.Security.Cryptography;

namespace BELRIDOR.AppLibrary
{
    public class HelpOpenThisTopicCommand : Command
    {
        #region Create
        public HelpOpenThisTopicCommand(IUrl url)
            : base(url)
        {
            // url must not be null, since its Title is read here.
            Text = url.Title;
            ToolTip = "Open the topic {0}".Fmt(url.Title);
        }
        #endregion
    }
}
