/*
 * Defines the icon-only view command labeled "Zoom out".
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public class ViewZoomDecreaseCommand: Command {
		public ViewZoomDecreaseCommand ()
		{
			Text = "Zoom out";
			IconLabelRelationship = IconLabelRelationship.Icon;
		}
	}

	
}
