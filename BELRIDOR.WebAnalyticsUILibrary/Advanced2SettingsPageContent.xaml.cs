/*
 * Code-behind for a WPF user control that holds a settings page; the constructor's single step
 * loads its markup-defined layout.
 */
namespace BELRIDOR.WebAnalyticsUILibrary {
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using BELRIDOR.AppLibrary;
    using BELRIDOR.ChartLibrary;
    using BELRIDOR.WebAnalyticsLibrary;

    public partial class Advanced2SettingsPageContent : UserControl
    {
        public Advanced2SettingsPageContent()
        {
            // Builds the elements declared in the matching XAML, so the control's visual content
            // exists once construction returns.
            InitializeComponent();
        }
    }
}
