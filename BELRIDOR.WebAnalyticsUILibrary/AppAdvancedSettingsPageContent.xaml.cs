/*
 * WPF UserControl whose constructor only loads the layout its XAML markup declares.
 */
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class AppAdvancedSettingsPageContent : UserControl
    {
        public AppAdvancedSettingsPageContent()
        {
            InitializeComponent();
        }
    }
}
