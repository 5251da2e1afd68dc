namespace BELRIDOR.AppLibrary
{
    public class ImageCaptureWindowChromeCommand : Command
    {
        public ImageCaptureWindowChromeCommand()
        {
            Text = "Capture Window with Chrome...";
        }
    }
}
