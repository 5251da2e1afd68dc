/*
 * Declares the Previous page command. It sets the display text and sets IconLabelRelationship to
 * IconLabelRelationship.Icon.
 */
namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// PreviousPageCommand
    /// </summary>

    public class ViewPagePreviousCommand : Command
    {
        public ViewPagePreviousCommand()
        {
            Text = "Previous page";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }
}
