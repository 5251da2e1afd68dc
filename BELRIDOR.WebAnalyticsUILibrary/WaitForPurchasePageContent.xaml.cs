/*
 * A WPF user control that loads the layout declared in its XAML when constructed.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;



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
