/*
 * Icon-only command for going to the next page.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ViewPageNextCommand : Command
		{
		public ViewPageNextCommand()
			{
			this.Text = "Next page";
			this.IconLabelRelationship = IconLabelRelationship.Icon;
			}
		}
	}
