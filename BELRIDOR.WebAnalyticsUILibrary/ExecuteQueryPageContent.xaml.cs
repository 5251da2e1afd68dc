/*
 * Hosts XAML-declared content in a WPF user control, with missing XML-doc warnings silenced.
 */
#pragma warning disable 1591

namespace BELRIDOR.WebAnalyticsUILibrary
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ExecuteQueryPageContent.xaml
    /// </summary>
    public partial class ExecuteQueryPageContent : UserControl
    {
        public ExecuteQueryPageContent()
        {
            // Builds the element tree from the markup; without it the control stays empty.
            this.InitializeComponent();
        }
    }
}
