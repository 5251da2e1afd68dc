/*
 * Code-behind for a WPF user control; all of its visible content comes from the paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Interaction logic for ColorPropertyBasicPageContent.xaml
	/// </summary>
	public partial class ColorPropertyBasicPageContent : UserControl
	{
		public ColorPropertyBasicPageContent()
		{
			this.InitializeComponent();

		}
	}
}
