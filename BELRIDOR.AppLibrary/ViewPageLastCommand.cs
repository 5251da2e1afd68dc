/*
 * Command labeled "Last page", shown as an icon.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ViewPageLastCommand : Command
		{
		public ViewPageLastCommand()
			{
			this.Text = "Last page";
			this.IconLabelRelationship = IconLabelRelationship.Icon;
			}
		}
	}
