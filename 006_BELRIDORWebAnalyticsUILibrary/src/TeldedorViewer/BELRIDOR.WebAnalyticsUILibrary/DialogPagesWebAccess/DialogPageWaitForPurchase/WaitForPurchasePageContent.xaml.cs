using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.Utils;

using BELRIDOR.WebAnalytics;
using BELRIDOR.WebAnalyticsServerLibrary.AnalyticsServices;

using BELRIDOR.LicenseServices;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class WaitForPurchasePageContent : UserControl
	{
		public WaitForPurchasePageContent()
		{
			this.InitializeComponent();
		}
	}
}
