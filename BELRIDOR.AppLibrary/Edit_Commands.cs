/*
 * Command labelled "Move Up" that is shown as an icon only.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class EditMoveUpCommand : Command
    {
        public EditMoveUpCommand()
        {
            this.Text = "Move Up";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
