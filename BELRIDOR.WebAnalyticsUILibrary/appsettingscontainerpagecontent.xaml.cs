/*
 * Code-behind for a user control that only loads its paired XAML markup when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class AppSettingsContainerPageContent : UserControl
    {
        public AppSettingsContainerPageContent()
        {
            InitializeComponent();
        }
    }
}
