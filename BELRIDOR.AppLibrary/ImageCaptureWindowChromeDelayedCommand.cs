/*
 * A menu command for a delayed window capture that includes window chrome. The constructor sets
 * only the label, which states the five-second delay.
 */
using gfd = BELRIDOR.FoundationLibrary;
using BELRIDOR.FoundationLibrary;
using System.Security.Cryptography;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
    public class ImageCaptureWindowChromeDelayedCommand : Command
    {
        public ImageCaptureWindowChromeDelayedCommand()
        {
            Text = "Capture Window with Chrome (Delayed 5 seconds)...";
        }
    }
}
