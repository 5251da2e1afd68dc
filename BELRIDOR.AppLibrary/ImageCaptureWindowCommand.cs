/*
 * Defines the menu command labeled "Capture Window...".
 */
namespace BELRIDOR.AppLibrary {
	public class ImageCaptureWindowCommand: Command {
		public ImageCaptureWindowCommand ()
		{
			Text = "Capture Window...";
		}
	}
}
