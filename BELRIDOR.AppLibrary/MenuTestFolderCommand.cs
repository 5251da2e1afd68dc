using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Menu command for the test files of one test folder.
	/// </summary>
	public class MenuTestFolderCommand : MenuCommand
	{
		/// <summary>
		/// Creates a new instance of the MenuTestFolderCommand.
		/// </summary>
		public MenuTestFolderCommand(IUrl folder)
			: base(folder)
		{
			// The caption is the folder's name; the folder itself is handed to the base
			// constructor.
			Text = folder.Name;
		}
	}
}
