/*
 * Code-behind for a user control that does nothing beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsUILibrary;
using BELRIDOR.WebAnalyticsServerLibrary;
using BELRIDOR.AppLibrary;

using System.ServiceModel;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class LoginPageContent : UserControl
    {
        public LoginPageContent()
        {
            // Elements named in the XAML can only be reached after this call has run.
            InitializeComponent();
        }
    }
}
