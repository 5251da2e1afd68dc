/*
 * Opens the pane named by PaneNames.StartPagePaneName under the label "Start Page".
 */
namespace BELRIDOR.AppLibrary {
	public class PaneOpenStartPagePaneCommand: PaneOpenPaneCommand {
		public PaneOpenStartPagePaneCommand ()
		{
			Text = "Start Page";
			Argument = PaneNames.StartPagePaneName;
		}
	}
}
