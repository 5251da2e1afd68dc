/*
 * Finds the highest and lowest item index in a list box's selection, starting from SelectedIndex;
 * with nothing selected both return -1.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_ListBox
	{
		public static int GetMaxSelectedIndex(this ListBox self)
		{
			int i = self.SelectedIndex;
			foreach (var obj in self.SelectedItems)
			{
				i = Math.Max(i, self.Items.IndexOf(obj));
			}
			return i;
		}
		public static int GetMinSelectedIndex(this ListBox self)
		{
			int i = self.SelectedIndex;
			foreach (var obj in self.SelectedItems)
			{
				i = Math.Min(i, self.Items.IndexOf(obj));
			}
			return i;
		}
	}
}
