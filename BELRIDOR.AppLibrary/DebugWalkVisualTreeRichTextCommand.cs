/*
 * A command captioned Walk Flow Document View Visual Tree; its constructor sets only the caption.
 */
namespace BELRIDOR.AppLibrary
	{
	public class DebugWalkVisualTreeRichTextCommand : Command
		{
		public DebugWalkVisualTreeRichTextCommand()
			{
			Text = "Walk Flow Document View Visual Tree";
			}
		}
	}
