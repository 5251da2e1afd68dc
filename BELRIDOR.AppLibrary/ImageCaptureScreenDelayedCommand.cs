namespace BELRIDOR.AppLibrary
{
    public class ImageCaptureScreenDelayedCommand : Command
    {
        public ImageCaptureScreenDelayedCommand()
        {
            Text = "Capture Screen (Delayed 5 seconds)...";
        }
    }
}
