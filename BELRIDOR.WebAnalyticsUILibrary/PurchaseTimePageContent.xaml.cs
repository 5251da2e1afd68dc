/*
 * Code-behind for a user control; InitializeComponent builds it from XAML.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class PurchaseTimePageContent : UserControl
    {
        public PurchaseTimePageContent()
        {
            InitializeComponent();
        }
    }
}
