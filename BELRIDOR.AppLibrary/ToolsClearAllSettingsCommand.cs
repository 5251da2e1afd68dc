/*
 * Menu command whose label offers to clear all settings.
 */
namespace BELRIDOR.AppLibrary
	{
	public class ToolsClearAllSettingsCommand : Command
		{
		public ToolsClearAllSettingsCommand()
			{
			Text = "Clear All Settings...";
			}
		}
	}
