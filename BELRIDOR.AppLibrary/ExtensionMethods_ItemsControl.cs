using System.Collections.Generic;
using System.Windows.Controls;

namespace	BELRIDOR.AppLibrary {
	public static class ExtensionMethods_ItemsControl {
		/// <summary>
		/// 目に見えるオブジェクトを返却する。
		/// </summary>
		public	static	IEnumerable<object>	GetVisibleItems(this ItemsControl self) {
			foreach (object x in self.Items) {
				// Items that are not FrameworkElements, such as data objects, are never returned,
				// even when their containers are shown.
				if (x is System.Windows.FrameworkElement && (x as System.Windows.FrameworkElement).IsVisible) {
					yield	return	x;
				}
			}
		}

		/// <summary>
		/// Adds a separator to the menu, tool bar or other items control.
		/// </summary>
		public	static	Separator	AddSeparator(this ItemsControl self) {
			return	Command.AddSeparator(self);
		}
	}
}
