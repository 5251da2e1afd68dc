namespace BELRIDOR.AppLibrary
{
	#region ViewCollapseAll

	public class ViewCollapseAllCommand : Command
	{
		public ViewCollapseAllCommand()
		{
			Text = "Collapse All";
			ToolTip = "Collapse all";
		}
	}

	#endregion

	#region MiscStop

	public class MiscStopCommand : Command
	{
		public MiscStopCommand()
		{
			Text = "Stop";
		}
	}

	#endregion

	#region HelpOpenGlossaryPane

	public class HelpPaneOpenGlossaryPaneCommand : HelpPaneOpenPaneCommand
	{
		public HelpPaneOpenGlossaryPaneCommand()
		{
			InputGestureText = "Ctrl+F1, G";
			Text = "Glossary";
			Argument = PaneNames.HelpGlossaryPaneName;
		}
	}

	#endregion

	#region EditUndoSequence

	public class EditUndoSequenceCommand : Command
	{
		public EditUndoSequenceCommand()
		{
			Text = "Undo";
		}
	}

	#endregion

	#region EditRename

	public class EditRenameCommand : Command
	{
		public EditRenameCommand()
		{
			Text = "Rename";
			InputGestureText = "F2";
		}
	}

	#endregion

}
