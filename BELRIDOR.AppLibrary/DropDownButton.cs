/*
 * A toggle button that opens a ContextMenu just below itself. Its checked state is bound to the
 * menu's IsOpen, so the button looks pressed exactly while the menu is open, including after the
 * menu closes some other way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BELRIDOR.AppLibrary
{
    public class DropDownButton : ToggleButton
    {
        public ContextMenu DropDown
        {
            get
            {
                return (ContextMenu)GetValue(DropDownProperty);
            }
            set
            {
                SetValue(DropDownProperty, value);
            }
        }

        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(DropDownButton), new UIPropertyMetadata(null));


        public DropDownButton()
        {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding("DropDown.IsOpen");
            binding.Source = this;
            SetBinding(ToggleButton.IsCheckedProperty, binding);
        }

        /// <summary>
        /// Base OnClick is not called, so the button never toggles itself; IsChecked changes only
        /// through the binding. With no DropDown set, a click does nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (DropDown != null)
            {
                if (DropDown.IsOpen)
                {
                    DropDown.IsOpen = false;
                    return;
                }

                DropDown.PlacementTarget = this;
                DropDown.Placement = PlacementMode.Bottom;

                DropDown.IsOpen = true;
            }
        }
    }
}
