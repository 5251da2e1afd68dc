namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Command which opens a panel allowing the user to pick the startup file.
	/// </summary>
	public class FileSetStartupCommand : Command
	{
		/// <summary>
		/// Creates a new instance of the FileSetStartupCommand.
		/// </summary>
		public FileSetStartupCommand()
		{
			// The trailing ellipsis shows that the command opens a panel for picking the file.
			Text = "Select Startup...";
		}
	}
}
