/*
 * Backs a WPF user control; construction only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class PurchaseMoreTimePageContent : UserControl
	{
		public PurchaseMoreTimePageContent()
		{
			InitializeComponent();
		}
	}
}
