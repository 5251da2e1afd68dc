using System.Windows;
using System.Windows.Controls;



namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Interaction logic for MatrixBasicPageContent.xaml
	/// </summary>
	public partial class MatrixBasicPageContent : UserControl
	{
		/// <summary>
		/// Builds the controls declared in the matching XAML file.
		/// </summary>
		public MatrixBasicPageContent()
		{
			this.InitializeComponent();

		}
	}
}
