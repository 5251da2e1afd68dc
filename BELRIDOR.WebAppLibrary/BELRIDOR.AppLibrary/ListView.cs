/*
 * ListBox subclass that stretches horizontally to fill its container by default.
 */
using System.Windows;
using System.Windows.Controls;
namespace BELRIDOR.AppLibrary
{
    public class ListView : ListBox
    {
        public ListView()
        {
            base.HorizontalAlignment = HorizontalAlignment.Stretch;
        }
    }
}
