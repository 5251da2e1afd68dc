/*
 * WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	/// <summary>
	/// Логика взаимодействия для AdvancedSettingsPageContent.xaml
	/// </summary>
	public partial class AdvancedSettingsPageContent : UserControl
	{
		public AdvancedSettingsPageContent()
		{
			// Builds the markup's elements; without this call the control renders empty.
			this.InitializeComponent();
		}
	}
}
