/*
 * Routed event data that carries the accordion item an ItemSelected event refers to, alongside the
 * usual event and source.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class ItemSelectedEventRoutedEventArgs : RoutedEventArgs
    {
        public AccordionItem Item { get; set; }

        public ItemSelectedEventRoutedEventArgs(RoutedEvent routedEvent, object source, AccordionItem ai)
            : base(routedEvent, source)
        {
            Item = ai;
        }
    }
}
