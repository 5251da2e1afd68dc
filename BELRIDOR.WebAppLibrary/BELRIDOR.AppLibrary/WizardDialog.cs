/*
 * Dialog preconfigured with a new WizardDialogPage, handed to the base Dialog constructor.
 */
using System.Windows.Controls;
using System.Windows.Browser;

namespace BELRIDOR.AppLibrary
{
    public class WizardDialog : Dialog
    {
        public WizardDialog()
            : base(new WizardDialogPage())
        {
        }
    }
}
