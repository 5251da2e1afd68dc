using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// The small button that stands for an accordion item which does not fit in the accordion:
    /// it is checked together with its item.
    /// </summary>
    public class AccordionOverflowButton : ToggleButton
    {
        public AccordionItem AccordionItem { get; private set; }

        public AccordionOverflowButton(AccordionItem item)
        {
            AccordionItem = item;

            // Two-way binding: checking the button checks its item, and the accordion's Checked
            // handler maps the button back to that item.
            Binding b = new Binding("IsChecked");
            b.Source = item;
            b.Mode = BindingMode.TwoWay;
            SetBinding(IsCheckedProperty, b);
        }
    }
}
