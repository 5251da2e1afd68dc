/*
 * WPF user control that displays content declared in its companion XAML markup.
 */
using System.Windows.Controls;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class StyleSettingsPageContent : UserControl
    {
        public StyleSettingsPageContent()
        {
            // Parses the markup into child elements; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
