/*
 * Checkable command that toggles showing conditions.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ViewToggleShowConditionsCommand : Command
		{
		public ViewToggleShowConditionsCommand()
			{
			this.IsCheckable = true;
			this.Text = "Show Conditions";
			}
		}
	}
