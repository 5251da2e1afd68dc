/*
 * WPF user control whose constructor only builds its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class TablesPageContent : UserControl
	{
		public TablesPageContent()
		{
			InitializeComponent();
		}
	}
}
