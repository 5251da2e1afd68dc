namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Menu command for the test files.
	/// </summary>
	public class MenuTestFoldersCommand : MenuCommand
	{
		/// <summary>
		/// Creates a new instance of the MenuTestFoldersCommand.
		/// </summary>
		public MenuTestFoldersCommand()
		{
			// Sets only the label and, unlike MenuSendToCommand, does not override
			// InitializeComponent.
			Text = "Test Files";
		}
	}
}
