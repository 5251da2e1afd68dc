/*
 * Without a target it shows placeholder text; given a URL, it shows the URL's Title and an "Open
 * with" tooltip naming it.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class FileSendSelectedToCommand : Command
		{
		public FileSendSelectedToCommand()
			{ Text = "(computing potential targets)"; }
		public FileSendSelectedToCommand(FoundationLibrary.IUrl arg)
			: base(arg) { Text = arg.Title; ToolTip = "Open with {0}".Fmt(arg.Title); }
		}
	}
