/*
 * Routed event arguments that carry a DependencyProperty along with the event and source. The
 * property is passed to the constructor and can be reassigned later.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;

    public class ValueAppliedRoutedEventArgs : RoutedEventArgs
    {
        public DependencyProperty Property { get; set; }

        public ValueAppliedRoutedEventArgs(RoutedEvent routedEvent, object source, DependencyProperty dp)
            : base(routedEvent, source)
        {
            this.Property = dp;
        }
    }
}
