using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A header button of the accordion: checking it shows its panel in the accordion body.
    /// </summary>
    public class AccordionItem : ToggleButton
    {
        #region RoutedEvents
        /// <summary>
        /// CloseItem bubbles, so the accordion or any ancestor can handle the close of any item.
        /// </summary>
        public static readonly RoutedEvent CloseItemEvent = EventManager.RegisterRoutedEvent(
            "CloseItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AccordionItem));

        public event RoutedEventHandler CloseItem
        {
            add { AddHandler(CloseItemEvent, value); }
            remove { RemoveHandler(CloseItemEvent, value); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The element shown in the accordion body while this item is selected.
        /// </summary>
        public UIElement Panel { get; set; }

        /// <summary>
        /// The image of the item, shown by the overflow bar and its menu.
        /// </summary>
        public Image Icon { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Checking raises the Checked event that the accordion turns into a selection.
        /// </summary>
        public void Select()
        {
            IsChecked = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_CloseButton is optional; with a template that lacks it, the item has no close
            // action.
            Button closeButton = GetTemplateChild("PART_CloseButton") as Button;
            if (closeButton != null)
            {
                closeButton.Click += closeButton_Click;
            }
        }

        void closeButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseItemEvent, this));
        }
        #endregion
    }
}
