/*
 * A command captioned Submit; its constructor sets only the caption.
 */
namespace BELRIDOR.AppLibrary
	{
	public class NavigateSubmitCommand : Command
		{
		public NavigateSubmitCommand()
			{
			Text = "Submit";
			}
		}
	}
