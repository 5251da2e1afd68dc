/*
 * Code-behind for a user control; InitializeComponent loads its layout from XAML.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class ComposeReportPageContent : UserControl
    {
        public ComposeReportPageContent()
        {
            InitializeComponent();
        }
    }
}
