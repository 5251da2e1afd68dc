/*
 * Passes the glossary pane name to HelpPaneOpenPaneCommand and shows "Ctrl+F1, G" as shortcut
 * text.
 */
namespace BELRIDOR.AppLibrary
	{
	public class HelpPaneOpenGlossaryPaneCommand : HelpPaneOpenPaneCommand
		{
		public HelpPaneOpenGlossaryPaneCommand()
			{
			InputGestureText ="Ctrl+F1, G";
			Text = "Glossary";
			Argument = PaneNames.HelpGlossaryPaneName;
			}
		}
	}
