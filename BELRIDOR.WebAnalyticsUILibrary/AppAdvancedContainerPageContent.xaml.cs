/*
 * A WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class AppAdvancedContainerPageContent : UserControl
    {
        public AppAdvancedContainerPageContent()
        {
            this.InitializeComponent();
        }
    }
}
