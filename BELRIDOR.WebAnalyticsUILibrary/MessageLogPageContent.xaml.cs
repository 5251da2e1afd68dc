/*
 * A WPF user control whose visual content is built from its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class MessageLogPageContent : UserControl
	{
		public MessageLogPageContent()
		{
			this.InitializeComponent();
		}
	}
}
