/*
 * A WPF UserControl whose content comes wholly from its XAML markup.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class BatchDownloadPageContent : UserControl
    {
        public BatchDownloadPageContent()
        {
            InitializeComponent();
        }
    }
}
