namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Opens the help search results pane.
	/// </summary>
	public class HelpPaneOpenSearchResultsPaneCommand : HelpPaneOpenPaneCommand
	{
		/// <summary>
		/// Creates a new instance of a HelpPaneOpenSearchResultsPaneCommand.
		/// </summary>
		public HelpPaneOpenSearchResultsPaneCommand()
		{
			Text = "Search Results";
			// Argument selects the pane that the inherited open-pane command opens, here the help
			// search results pane.
			Argument = PaneNames.HelpSearchResultsPaneName;
		}
	}
}
