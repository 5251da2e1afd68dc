/*
 * Menu item that exposes its command as a Command. When a submenu opens, it asks Command.OnUpdate
 * to refresh the opening item before the base handling runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class CustomMenuItem : MenuItem, IResponderCommandSource
	{
        public Command CustomCommand
        {
            get
            {
                // Null when the assigned command is not a Command.
                return this.Command as Command;
            }
        }

		protected override void OnSubmenuOpened(RoutedEventArgs e)
		{
            var m = e.OriginalSource as CustomMenuItem;
            if (m != null)
            {
                // The cast throws if this item's command is set but is not a Command.
                BELRIDOR.AppLibrary.Command.OnUpdate(m, (Command)m.Command, true);
            }
            
			base.OnSubmenuOpened(e);
		}
	}
}
