/*
 * Backs a WPF user control whose content comes entirely from XAML; the constructor only loads it,
 * and missing XML-doc warnings are silenced.
 */
#pragma warning disable 1591

namespace BELRIDOR.WebAnalyticsUILibrary
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using AppLibrary;
    using System.IO.IsolatedStorage;
    using WebAnalyticsLibrary;

    /// <summary>
    /// Interaction logic for ServerSettingsPageContent.xaml
    /// </summary>
    public partial class ServerSettingsPageContent : UserControl
    {
        public ServerSettingsPageContent()
        {
            // Creates the markup's elements so the control has content when shown.
            this.InitializeComponent();
        }
    }
}
