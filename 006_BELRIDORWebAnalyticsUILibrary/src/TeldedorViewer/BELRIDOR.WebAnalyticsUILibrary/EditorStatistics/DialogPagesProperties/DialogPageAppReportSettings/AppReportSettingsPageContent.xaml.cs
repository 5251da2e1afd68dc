using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;

using BELRIDOR.WebAnalytics;
using BELRIDOR.WebAnalyticsServerLibrary.AnalyticsServices;

using BELRIDOR.ChartLibrary;
using System.ServiceModel;

using BELRIDOR.B4Services;
using BELRIDOR.CommunicationsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary.ImportHelpers.ImportXmlFile;
using System.Windows.Threading;
using BELRIDOR.Utils;
using BELRIDOR.WebAnalytics.SqlDataTable;
using BELRIDOR.LicenseServices;



namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class AppReportSettingsPageContent : UserControl
	{
		public AppReportSettingsPageContent()
		{
			this.InitializeComponent();
		}
	}
}
