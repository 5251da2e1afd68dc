/*
 * Code-behind for a user control; its layout is defined in the XAML.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class PickGeosAndSourcesPageContent : UserControl
    {
        public PickGeosAndSourcesPageContent()
        {
            InitializeComponent();
        }
    }
}
