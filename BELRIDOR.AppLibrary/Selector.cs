/*
 * Extension methods for WPF Selector controls whose items are UIValue wrappers that pair display
 * text with a value. AddItem and AddItems set SelectedValuePath to "Value" when it is empty, so
 * that SelectedValue (read by GetSelectedItem) yields the wrapped value instead of the wrapper.
 * SetAddValue selects an existing item matching a value or appends a new one, and HandleKeyEvents
 * moves the selection with the arrow keys.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_Selector
    {
        /// <summary>
        /// Checks ComboBoxItems by a case-insensitive comparison of the Tag's string value, and
        /// checks UIValues by Equals. The first match is selected and returned. When nothing
        /// matches, a new item is appended and selected.
        /// </summary>
        public static object SetAddValue(this Selector self, object value)
        {
            foreach (var item in self.Items)
            {
                var cbi = item as ComboBoxItem;
                if (cbi != null)
                {
                    if (cbi.Tag != null && cbi.Tag.EqualNoCaseStringValue(value))
                    {
                        self.SelectedItem = cbi;
                        return cbi;
                    }
                }
                else
                {
                    var ns = item as UIValue;
                    if (ns != null)
                    {
                        if (ns.Equals(value))
                        {
                            self.SelectedItem = ns;
                            return ns;
                        }
                    }
                }
            }
            var text = value.GetStringValue();

            // URL values show their UI string instead of their plain string value.
            if (value is IUrl)
            {
                text = (value as IUrl).ToUIString();
            }

            var newItem = self.AddItem(text, value);
            self.SelectedItem = newItem;

            return newItem;
        }

        public static UIValue AddItem(this Selector self, string x)
        {
            return self.AddItem(x, x);
        }

        public static UIValue AddMultipleValuesItem(this Selector self)
        {
            return self.AddItem(SharedStrings.MultipleValues, MultiplePropertyValue.Default);
        }

        public static UIValue AddNotSetItem(this Selector self)
        {
            // The "not set" entry stores null as its value, so GetSelectedItem returns default(T)
            // for it.
            return self.AddItem(SharedStrings.NotSet, null);
        }

        public static UIValue AddItem(this Selector self, string ui, object value)
        {
            if (self.SelectedValuePath == "")
            {
                self.SelectedValuePath = "Value";
            }
            var item = new UIValue(value, ui);
            self.Items.Add(item);
            // The first item added to an empty selection becomes selected; later additions leave
            // the selection alone.
            if (self.SelectedItem == null)
            {
                self.SelectedItem = item;
            }
            return item;
        }

        public static void AddItems(this Selector self, UIValueCollection coll)
        {
            if (self.SelectedValuePath == "")
            {
                self.SelectedValuePath = "Value";
            }
            foreach (var item in coll)
            {
                self.Items.Add(item);
            }
            // An empty collection leaves the selection unchanged.
            if (self.SelectedItem == null && coll.Count > 0)
            {
                self.SelectedItem = coll[0];
            }
        }

        public static T GetSelectedItem<T>(this Selector self)
        {
            var item = self.SelectedValue;
            if (item != null && item is T)
            {
                return (T) item;
            }

            return default(T);
        }

        /// <summary>
        /// Up and Down move the selection by one and scroll a ListBox to keep it visible. At the
        /// first or last item, the event stays unhandled so the key can act elsewhere.
        /// </summary>
        public static void HandleKeyEvents(this Selector self, System.Windows.Input.KeyEventArgs e)
        {
            var lb = self as ListBox;
            if (e.Key == System.Windows.Input.Key.Up)
            {
                if (self.SelectedIndex > 0)
                {
                    self.SelectedIndex--;
                    if (lb != null)
                    {
                        lb.ScrollIntoView(self.SelectedItem);
                    }


                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                if (self.SelectedIndex < self.Items.Count - 1)
                {
                    self.SelectedIndex++;
                    if (lb != null)
                    {
                        lb.ScrollIntoView(self.SelectedItem);
                    }

                    e.Handled = true;
                }
            }
        }
    }
}
