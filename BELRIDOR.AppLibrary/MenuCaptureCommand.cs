/*
 * A "Capture" submenu that lists five image-capture commands in three groups split by separators.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class MenuCaptureCommand : MenuCommand
	{
		public MenuCaptureCommand()
		{
			Text = "Capture";
		}

		protected override void InitializeComponent()
		{
			new ImageCapturePaneCommand().AddTo(this);
			new ImageCaptureWindowCommand().AddTo(this);

			Command.AddSeparator(this);

			new ImageCaptureWindowChromeCommand().AddTo(this);
			new ImageCaptureTopWindowChromeCommand().AddTo(this);

			Command.AddSeparator(this);

			new ImageCaptureWindowChromeDelayedCommand().AddTo(this);
		}
	}
	
}
