/*
 * Command labeled "Insert Image...", with no other setup.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ImageInsertCommand : Command
		{
		public ImageInsertCommand()
			{ Text = "Insert Image..."; }
		}
	}
