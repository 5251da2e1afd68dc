namespace BELRIDOR.AppLibrary
{
	///<summary>This is the Command that executes the Replace All command</summary>
	public class EditFindReplaceAllCommand:Command
	{
		/// <summary>
		/// Unlike the Find in Files command, no routed command is passed to the base.
		/// </summary>
		public EditFindReplaceAllCommand()
		{
			Text = "Replace All";
			InputGestureText = "Ctrl+Shift+F3";
		}
	}


}
