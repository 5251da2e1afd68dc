/*
 * WPF user control whose constructor only loads its XAML-declared layout.
 */
namespace BELRIDOR.WebAnalyticsUILibrary
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SelectPageFiltersPageContent : System.Windows.Controls.UserControl
    {
        public SelectPageFiltersPageContent()
        {
            // Skipping this call leaves the control empty.
            InitializeComponent();
        }
    }
}
