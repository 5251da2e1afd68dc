/*
 * Code-behind for a WPF user control that adds no logic beyond building its element tree from
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;


namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Interaction logic for TablePatternBorderPageContent.xaml
	/// </summary>
	public partial class TablePatternBorderPageContent : UserControl
	{
		public TablePatternBorderPageContent()
		{
			this.InitializeComponent();

		}
	}
}
