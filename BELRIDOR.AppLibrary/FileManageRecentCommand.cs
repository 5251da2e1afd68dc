/*
 * Defines a command whose only setting of its own is its "Manage Recent Files..." label.
 */
namespace BELRIDOR.AppLibrary
{
	public class FileManageRecentCommand : Command
	{
		public FileManageRecentCommand()
		{
			Text = "Manage Recent Files...";
		}
	}
}
