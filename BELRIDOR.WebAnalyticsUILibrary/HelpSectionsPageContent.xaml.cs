/*
 * WPF user control code-behind; the constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class HelpSectionsPageContent : UserControl
	{
		public HelpSectionsPageContent()
		{
			InitializeComponent();
		}
	}
}
