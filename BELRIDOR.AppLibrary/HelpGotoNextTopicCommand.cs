/*
 * A non-checkable command captioned Next; its constructor sets only these two values.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class HelpGotoNextTopicCommand : Command
		{
		public HelpGotoNextTopicCommand()
			{
			IsCheckable = false;
			Text = "Next";
			}
		}
	}
