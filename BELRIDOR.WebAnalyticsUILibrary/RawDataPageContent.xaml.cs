/*
 * Code-behind for a user control; its content is declared in XAML.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class RawDataPageContent : UserControl
    {
        public RawDataPageContent()
        {
            InitializeComponent();
        }
    }
}
