/*
 * Defines the icon-only "Fit to height" view command, with a longer toolbar description.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public class ViewFitToHeightCommand: Command {
		public ViewFitToHeightCommand ()
		{
			Text = "Fit to height";
			ToolBarText = "Fits a single page to the height of the current viewport";
			IconLabelRelationship = IconLabelRelationship.Icon;
		}
	}
}
