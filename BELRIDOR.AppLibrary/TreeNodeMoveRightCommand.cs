/*
 * A command labelled "Move into previous" with IconLabelRelationship set to Icon; nothing else is
 * configured here.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;

    public class TreeNodeMoveRightCommand : Command
    {
        public TreeNodeMoveRightCommand()
        {
            this.Text = "Move into previous";
            this.IconLabelRelationship = BELRIDOR.AppLibrary.IconLabelRelationship.Icon;
        }
    }
}
