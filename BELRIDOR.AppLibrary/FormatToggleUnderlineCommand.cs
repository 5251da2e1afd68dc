/*
 * Wraps the WPF ToggleUnderline editing command as a checkable, icon-only "Underline" item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class FormatToggleUnderlineCommand: Command {
		public FormatToggleUnderlineCommand (): base (EditingCommands.ToggleUnderline)
		{
			IsCheckable = true;
			Text = "Underline";
			IconLabelRelationship = IconLabelRelationship.Icon;
			// Ctrl+U is set only when the base command supplied no gesture text of its own.
			if (InputGestureText == null) InputGestureText = "Ctrl+U";
		}
	}
}
