/*
 * Subclasses the Microsoft.Windows.Controls DatePicker; both constructors are empty, so it behaves
 * exactly as the base.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class CustomDatePicker : Microsoft.Windows.Controls.DatePicker
    {
        static CustomDatePicker()
        {
        }

        public CustomDatePicker()
        {
        }

    }
}
