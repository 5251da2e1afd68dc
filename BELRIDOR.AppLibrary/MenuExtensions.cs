/*
 * Context menu type whose overrides only pass the opening and opened events on to the base
 * ContextMenu behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class CustomContextMenu : ContextMenu
	{
		public CustomContextMenu() : base()
		{
		}

		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			base.OnContextMenuOpening(e);
		}

		protected override void OnOpened(RoutedEventArgs e)
		{
			base.OnOpened(e);
		}
	}
}
