/*
 * A menu command for one open-with target, labelled with the first URL's title. The parameterless
 * form shows placeholder text, and a second URL adds its quoted name to the tooltip.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class FileSendToCommand : Command
	{
		public FileSendToCommand()
		{
			Text = "(computing potential targets)";
		}

		public FileSendToCommand(IUrl arg) :
			this(arg, null)
		{
		}
		public FileSendToCommand(IUrl arg, IUrl arg2) :
			base(arg, false)
		{
			Argument2 = arg2;
			Text = arg.Title;
			ToolTip = "Open with {0}".Fmt(arg.Title);

			if (arg2 != null)
			{
				ToolTip = "Open {0} with {1}".Fmt(arg2.Name.Quote(), arg.Title);
			}
		}
	}
}
