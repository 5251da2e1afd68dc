using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// The button at the right of the accordion overflow bar: it drops down the menu of all the
    /// accordion items.
    /// </summary>
    public class AccordionOverflowDropdownButton : Button
    {
        public AccordionOverflowDropdownButton()
        {
            Content = ImageLoader.Default.Get(ImageLoader.Default.Image_AccordionOverflowDropdownButton);
        }

        protected override void OnClick()
        {
            base.OnClick();

            // Opens whatever ContextMenu is assigned, placed above the button. Without a menu the
            // click does nothing more than the base click.
            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Top;
                ContextMenu.IsOpen = true;
            }
        }
    }
}
