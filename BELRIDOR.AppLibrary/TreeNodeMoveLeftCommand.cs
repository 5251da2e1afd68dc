/*
 * A command labelled "Move left" with IconLabelRelationship set to Icon; nothing else is
 * configured here.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;

    public class TreeNodeMoveLeftCommand : Command
    {
        public TreeNodeMoveLeftCommand()
        {
            this.Text = "Move left";
            this.IconLabelRelationship = BELRIDOR.AppLibrary.IconLabelRelationship.Icon;
        }
    }
}
