/*
 * A WPF user control whose content comes only from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;


using BELRIDOR.ChartLibrary;
using System.ServiceModel;

using System.Windows.Threading;



namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class AppReportSettingsPageContent : UserControl
	{
		public AppReportSettingsPageContent()
		{
			// Named elements from the XAML can be used only after this call returns.
			this.InitializeComponent();
		}
	}
}
