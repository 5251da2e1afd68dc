/*
 * A list view item that exposes copied, cut, drag-source and drag-target state. The four states
 * are CLR wrappers over dependency properties declared on Custom, so styles and triggers can react
 * to them.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class DataGridViewRow : ListViewItem
    {
        public DataGridViewRow()
        {
        }

        public bool IsCopied
        {
            // Unboxes the stored value, so a non-bool value in the property would throw.
            get { return (bool)GetValue(Custom.IsCopiedProperty); }

            set { SetValue(Custom.IsCopiedProperty, (bool)value); }
        }

        public bool IsCut
        {
            get { return (bool)GetValue(Custom.IsCutProperty); }

            set { SetValue(Custom.IsCutProperty, (bool)value); }
        }
        
        public bool IsDragSource
        {
            get { return (bool)GetValue(Custom.IsDragSourceProperty); }

            set { SetValue(Custom.IsDragSourceProperty, (bool)value); }
        }

        public bool IsDragTarget
        {
            get { return (bool)GetValue(Custom.IsDragTargetProperty); }

            set { SetValue(Custom.IsDragTargetProperty, (bool)value); }
        }
    }
}
