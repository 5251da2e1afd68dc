/*
 * Code-behind for a WPF user control whose constructor only builds the visual tree declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
namespace BELRIDOR.WebAnalyticsUILibrary
{
	public partial class ValueCodingSettingsPageContent : UserControl
	{
		public ValueCodingSettingsPageContent()
		{
			// Elements named in the XAML stay null until this call runs.
			InitializeComponent();
		} // ValueCodingSettingsPageContent
	} // class ValueCodingSettingsPageContent
} // namespace BELRIDOR.WebAnalyticsUILibrary
