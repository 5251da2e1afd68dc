/*
 * Content of the Margins dialog page, built from its XAML markup.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public partial class StyleMarginsAndPaddingPageContent : UserControl {
		public StyleMarginsAndPaddingPageContent() {
			InitializeComponent();
		}
	}
}
