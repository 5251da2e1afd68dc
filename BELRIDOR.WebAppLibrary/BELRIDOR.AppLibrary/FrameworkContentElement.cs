/*
 * An empty FrameworkElement subclass whose constructor only calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class FrameworkContentElement : FrameworkElement
    {

        public FrameworkContentElement()
            : base()
        {
        }

    }
}
