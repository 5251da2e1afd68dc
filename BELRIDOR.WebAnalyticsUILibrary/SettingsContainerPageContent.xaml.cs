/*
 * WPF user control with no code-behind logic; its XAML markup supplies everything shown.
 */
using System.Windows.Controls;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class SettingsContainerPageContent : UserControl
    {
        public SettingsContainerPageContent()
        {
            // Constructs the visual tree from the XAML and connects its named elements.
            InitializeComponent();
        }
    }
}
