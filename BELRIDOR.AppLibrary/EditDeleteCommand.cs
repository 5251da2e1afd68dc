/*
 * A Delete command wrapping the platform's ApplicationCommands.Delete, captioned Delete and shown
 * as an icon.
 */
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
	{
	public class EditDeleteCommand : Command
		{
		public EditDeleteCommand()
			: base(ApplicationCommands.Delete)
			{
			Text = "Delete";
			IconLabelRelationship = IconLabelRelationship.Icon;
			}
		}
	}
