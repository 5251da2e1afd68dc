using System.Windows;
using System.Windows.Controls;

using BELRIDOR.TemplateObjectModel;

using BELRIDOR.ApplicationLibrary.Properties;
using BELRIDOR.Matrix;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Interaction logic for MatrixBasicPageContent.xaml
	/// </summary>
	public partial class MatrixBasicPageContent : UserControl
	{
		public MatrixBasicPageContent()
		{
			this.InitializeComponent();

		}
	}
}
