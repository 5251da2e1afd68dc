/*
 * Toolbar editing commands configured entirely by their constructors.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditSearchCommand : Command
    {
        public EditSearchCommand()
        {
            // IsCheckable is set alongside CheckedText, giving this command a second label,
            // "Stop", for its checked state.
            this.IsCheckable = true;
            this.Text = "Search";
            this.CheckedText = "Stop";
        }
    }
    
    public class EditMoveDownCommand : Command
    {
        public EditMoveDownCommand()
        {
            this.Text = "Move Down";
            // Only this command sets IconLabelRelationship; the others keep whatever value the
            // base class gives.
            this.IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
