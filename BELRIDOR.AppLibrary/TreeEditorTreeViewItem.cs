/*
 * Tree view node that wraps a TreeEditorItem. The constructor links item and node in both
 * directions and binds the header and three icon properties two-way to the item, so edits on
 * either side stay in sync. Element keeps an XElement in the Tag, Remove detaches the node from
 * its parent collection, and keyboard focus arriving from a button is sent back to that button.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class TreeEditorTreeViewItem : CustomTreeViewItem
    {
        public TreeEditorTreeViewItem(TreeEditorItem e)
        {
            // The style is looked up under the CustomTreeViewItem type key because a derived WPF
            // type does not pick up its base type's implicit style.
            Style = (Style)Application.Current.FindResource(typeof(CustomTreeViewItem));
            Item = e;
            // The back-reference lets the item reach the node that displays it.
            e.TreeItem = this;
            {
                Binding b = new Binding("Header");
                b.Source = e;
                b.Mode = BindingMode.TwoWay;
                SetBinding(HeaderedItemsControl.HeaderProperty, b);
            }
            {
                Binding b = new Binding("IconSource");
                b.Source = e;
                b.Mode = BindingMode.TwoWay;
                SetBinding(Custom.IconSourceProperty, b);
            }
            {
                Binding b = new Binding("AtomicIconSource");
                b.Source = e;
                b.Mode = BindingMode.TwoWay;
                SetBinding(Custom.AtomicIconSourceProperty, b);
            }
            {
                Binding b = new Binding("ExpandedIconSource");
                b.Source = e;
                b.Mode = BindingMode.TwoWay;
                SetBinding(Custom.ExpandedIconSourceProperty, b);
            }
        }
        public TreeEditorItem Item
        {
            get;
            set;
        }
        public XElement Element
        {
            get { return Tag as XElement; }
            set { Tag = value; }
        }
        public void Remove()
        {
            if (ParentItems != null)
                ParentItems.Remove(this);
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // When focus arrives from a Button, it is handed back to the button and the event is
            // marked handled, so the node does not take focus from the button.
            if (e.OldFocus is Button)
            {
                e.OldFocus.Focus();
                e.Handled = true;
                return;
            }
            base.OnGotKeyboardFocus(e);
        }
    }
}
