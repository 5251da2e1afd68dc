/*
 * Command labelled "Move Up" and shown as an icon only; no command binding is passed to the base
 * here.
 */
namespace BELRIDOR.AppLibrary
{
    public class TreeNodeMoveUpCommand : Command
    {
        public TreeNodeMoveUpCommand()
        {
            Text = "Move Up";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
