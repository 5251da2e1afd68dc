/*
 * Code-behind for a user control; InitializeComponent loads its XAML layout.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class ReportSettingsPageContent : UserControl
    {
        public ReportSettingsPageContent()
        {
            InitializeComponent();
        }
    }
}
