/*
 * Two view commands shown as icons: fit-to-width adds a toolbar description, and scroll mode is
 * checkable, so it works as a toggle.
 */
namespace BELRIDOR.AppLibrary
{
    public class ViewFitToWidthCommand : Command
    {
        public ViewFitToWidthCommand()
        {
            Text = "Fit to width";
            ToolBarText = "Fits a single page to the width of the current viewport";
            IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }

    public class ViewPreviewModeScrollPageCommand : Command
    {
        public ViewPreviewModeScrollPageCommand()
        {
            Text = "Scroll Mode";
            IconLabelRelationship = IconLabelRelationship.Icon;
            IsCheckable = true;
        }
    }
}
