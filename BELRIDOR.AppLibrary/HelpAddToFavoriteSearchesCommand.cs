/*
 * Defines an Add To Favorites command that sets only its caption and tooltip, with no behaviour of
 * its own.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpAddToFavoriteSearchesCommand : Command
    {
        public HelpAddToFavoriteSearchesCommand()
            : base()
        {
            Text = "Add To Favorites";
            ToolTip = "Add to Favorites";
        }
    }
}
