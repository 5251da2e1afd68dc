/*
 * A Command subclass whose constructor only sets its caption and a tooltip with matching wording.
 */
using System.Windows.Browser;

namespace BELRIDOR.AppLibrary
{    
    public class HelpAddToFavoriteSearchesCommand : Command
    {
        public HelpAddToFavoriteSearchesCommand() : base()
        {                     
            Text = "Add To Favorites";
            ToolTip = "Add to Favorites";
        }
    }
}
