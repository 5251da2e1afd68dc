/*
 * Icon-only command for going to the first page.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ViewPageFirstCommand : Command
		{
		public ViewPageFirstCommand()
			{
			this.Text = "First page";
			this.IconLabelRelationship = IconLabelRelationship.Icon;
			}
		}
	}
