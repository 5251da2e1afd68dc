/*
 * A TextBox that stretches horizontally by default and exposes IsEditable as the inverse of
 * IsReadOnly.
 */
using System.Windows;
using System.Windows.Controls;
using FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class EditableComboBox : TextBox
    {
        // APP-A03: abstraction of value of SL3 IsEditable

        public bool IsEditable
        {
            set
            {
                // Setting IsEditable to false makes the box read-only; reading it back always
                // mirrors IsReadOnly.
                IsReadOnly = !value;
            }
            get
            {
                return !IsReadOnly;
            }
        }

        public EditableComboBox()
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        }

    }
}
