/*
 * Command labeled "Open an unsupported file type", with no other setup.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugOpenUnsupportedUrlCommand : Command
		{
		public DebugOpenUnsupportedUrlCommand()
			{ Text = "Open an unsupported file type"; }
		}
	}
