/*
 * Wraps XAML-declared content in a WPF user control, with missing XML-doc warnings silenced.
 */
#pragma warning disable 1591

namespace BELRIDOR.WebAnalyticsUILibrary
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for QueryResultPageContent.xaml
    /// </summary>
    public partial class QueryResultPageContent : UserControl
    {
        public QueryResultPageContent()
        {
            // Loads the markup-defined elements before the control is displayed.
            this.InitializeComponent();
        }
    }
}
