/*
 * Command labeled "New Folder...", with no other setup.
 */
namespace BELRIDOR.AppLibrary
	{
	public class FileNewFolderCommand : Command
		{
		public FileNewFolderCommand()
			{
			this.Text = "New Folder...";
			}
		}
	}
