/*
 * ComboBox helpers: adding items that show one text but carry a separate value, and moving the
 * typed text to the top of the list as a recent-entry history.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Annotations.Storage;
using System.Windows.Annotations;
using System.Windows.Media.Effects;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public static class ExtensionMethods_ComboBox
		{
		public static ComboBoxItem AddComboBoxItem(this ComboBox self, string ui, object value)
			{
			// With SelectedValuePath set to "Tag", SelectedValue yields the value passed in rather
			// than the ComboBoxItem itself.
			if (self.SelectedValuePath == "") self.SelectedValuePath = "Tag";
			ComboBoxItem item = new ComboBoxItem();
			item.Content = ui;
			item.Tag = value;
			self.Items.Add(item);
			// Only the first item added is auto-selected; later additions leave the selection
			// alone.
			if (self.SelectedItem == null) self.SelectedItem = item;
			return item;
			}

		public static void SaveItem(this ComboBox self)
			{
			var text = self.Text;
			if (text.IsNull()) return;
			// Only the first entry matching the text is removed; the break also leaves the loop
			// before the modified collection is enumerated again.
			foreach (var item in self.Items)
				{
				if (Value.EqualStringValue(item, text))
					{
					self.Items.Remove(item);
					break;
					}
				}
			self.Items.Insert(0, text);
			self.Text = text;
			}
		}
	}
