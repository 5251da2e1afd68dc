/*
 * Builds the Advanced submenu from image capture commands in separator-divided groups, followed by
 * a copy-command-link entry.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows.Markup;
using gfd = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class MenuMiscAdvancedCommand : MenuCommand
    {
        public MenuMiscAdvancedCommand()
        {
            Text = "Advanced";
        }

        protected override void InitializeComponent()
        {
            // Capture submenu
            new ImageCapturePaneCommand().AddTo(this);
            new ImageCaptureWindowCommand().AddTo(this);

            // Sep
            Command.AddSeparator(this);

            new ImageCaptureWindowChromeCommand().AddTo(this);
            new ImageCaptureTopWindowChromeCommand().AddTo(this);

            // Sep
            Command.AddSeparator(this);

            new ImageCaptureWindowChromeDelayedCommand().AddTo(this);
            new ImageCaptureScreenDelayedCommand().AddTo(this);

            // Sep
            Command.AddSeparator(this);

            new MiscCopyCommandLinkCommand().AddTo(this);
        }
    }
}
