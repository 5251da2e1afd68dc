/*
 * A command labelled "Zoom in" whose icon-label relationship is set to Icon.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class ViewZoomIncreaseCommand : Command
	{
		public ViewZoomIncreaseCommand()
		{
			Text = "Zoom in";
			IconLabelRelationship = IconLabelRelationship.Icon;
		}
	}
}
