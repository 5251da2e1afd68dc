using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.Utils;
using BELRIDOR.WebAnalytics;
using BELRIDOR.WebAnalyticsServerLibrary.AnalyticsServices;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class CreateTeldedorAccountPageContent : UserControl
    {
        public CreateTeldedorAccountPageContent()
        {
            this.InitializeComponent();
        }
    }
}
