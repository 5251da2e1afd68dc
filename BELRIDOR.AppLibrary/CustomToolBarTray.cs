/*
 * A ToolBarTray whose constructor calls the virtual InitializeComponent, which locks the tray so
 * its toolbars cannot be moved.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public class CustomToolBarTray : ToolBarTray
    {
        public CustomToolBarTray()
        {
            this.InitializeComponent();
        }

        protected virtual void InitializeComponent()
        {
            IsLocked = true;
        }
    }
}
