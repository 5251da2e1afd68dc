/*
 * Hosts the NewFileContent user control, whose visual content is defined in its XAML file.
 */
namespace BELRIDOR.AppLibrary {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Media3D;
	using System.Windows.Media.Effects;
	using System.Windows.Markup;
	using System.Windows.Media.Animation;
	using System.Windows.Interop;
	using System.Resources;

	using BELRIDOR.FoundationLibrary;
	using BELRIDOR.AppLibrary;

	/// <summary>
	/// Interaction logic for NewFileContent.xaml
	/// </summary>
	public partial class NewFileContent : UserControl {
		public NewFileContent() {
			// Builds the element tree declared in the XAML; named parts are only usable after this
			// call.
			this.InitializeComponent();
		}
	}
}
