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

#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
	public class MiscStopCommand : Command
	{
		public MiscStopCommand()
		{
			Text = "Stop";
		}
	}
#endif

	#endregion

	#region HelpOpenGlossaryPane

#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
	public class HelpPaneOpenGlossaryPaneCommand : HelpPaneOpenPaneCommand
	{
		public HelpPaneOpenGlossaryPaneCommand()
		{
			InputGestureText = "Ctrl+F1, G";
			Text = "Glossary";
			Argument = PaneNames.HelpGlossaryPaneName;
		}
	}
#endif

	#endregion

	#region EditUndoSequence

#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
	public class EditUndoSequenceCommand : Command
	{
		public EditUndoSequenceCommand()
		{
			Text = "Undo";
		}
	}
#endif

	#endregion

	#region EditRename

#if SILVERLIGHT // built from the BELRIDOR.AppLibrary copy of this class
	public class EditRenameCommand : Command
	{
		public EditRenameCommand()
		{
			Text = "Rename";
			InputGestureText = "F2";
		}
	}
#endif

	#endregion

}
