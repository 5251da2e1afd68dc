/*
 * A Rename command captioned Rename, with F2 displayed as its shortcut text.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
	{
	public class EditRenameCommand : Command
		{
		public EditRenameCommand()
			{
			Text = "Rename";
			InputGestureText = "F2";
			}
		}
	}
