/*
 * A button that closes the file: its constructor creates a FileCloseCommand and attaches it to the
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class CloseButton : Button
    {
        public CloseButton()
        : base()
        {
            FileCloseCommand value = new FileCloseCommand();
            value.Attach(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
