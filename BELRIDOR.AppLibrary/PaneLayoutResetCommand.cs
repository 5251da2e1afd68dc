namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Resets the the layout of workspaces and panes.
	/// </summary>
	public class PaneLayoutResetCommand : Command
	{
		/// <summary>
		/// Creates a new instance of the PaneLayoutResetCommand.
		/// </summary>
		public PaneLayoutResetCommand() 
		{
			// The ellipsis is written into the literal rather than added through Ellipses().
			Text = "Reset Window Layout...";
		}
	}
}
