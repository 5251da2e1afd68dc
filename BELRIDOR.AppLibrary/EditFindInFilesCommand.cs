using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
	//***************EditFindInFilesCommand**************
	/// <summary>This command is the Toggle command that opens the Find in files window</summary>
	public class EditFindInFilesCommand:Command
	{
		//******* Constructors ********
		public EditFindInFilesCommand():base(ApplicationCommands.Find)
		{
			// Checkable because this command toggles the Find in Files window rather than running
			// once.
			IsCheckable = true;
			
			// Text to display on the menu
			Text = "Find in Files";

			// Text for shortcut
			InputGestureText = "Ctrl+Shift+F";
		}
	}

}
