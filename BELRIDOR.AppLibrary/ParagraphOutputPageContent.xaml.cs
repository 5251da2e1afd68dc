/*
 * WPF user control code-behind; the constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public partial class ParagraphOutputPageContent : UserControl
	{
		public ParagraphOutputPageContent()
		{
			InitializeComponent();
		}
	}
}
