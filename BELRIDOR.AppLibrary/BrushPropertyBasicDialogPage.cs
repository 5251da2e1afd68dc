/*
 * Dialog page titled "Basic" for editing a brush's colour and type, starting at 350 by 300.
 * InitializeComponent1 sets up the controls: it caps the four channel sliders and fills the
 * brush-type combo box. LoadFromBackend binds the preview panel to the brush of the first backend
 * object. OnCommand, AcceptInput and ValidateInput only defer to the base page.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Xps.Packaging;
using BELRIDOR.FoundationLibrary;
using System.IO.Packaging;
using System.ServiceModel;
using System.Windows.Automation;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace BELRIDOR.AppLibrary
{
	public class BrushPropertyBasicDialogPage : DialogPage<BrushPropertyBasicPageContent>
	{
		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}

		public BrushPropertyBasicDialogPage()
		{
			Title = "Basic";
			EnableOperations = true;
			StartupSize = new Size(350, 300);
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			// 255 is the top of a byte-sized colour channel, so each slider covers the full 0–255
			// range of a WPF Color component.
			Content.sync_Red.Maximum = 255;
			Content.sync_Green.Maximum = 255;
			Content.sync_Blue.Maximum = 255;
			Content.sync_Alpha.Maximum = 255;

			Content.sync_BrushType.AddComboBoxItem("Solid", BrushType.Solid);
			Content.sync_BrushType.AddComboBoxItem("Linear", BrushType.Linear);
			Content.sync_BrushType.AddComboBoxItem("Radial", BrushType.Radial);
		}

		public override void LoadFromBackend()
		{
			base.LoadFromBackend();

			var b = new Binding("Brush");
			// First() throws if the backend is empty, and when several objects are edited only the
			// first one's brush is previewed.
			b.Source = PropertyBag.Backend.First();

			Content._mPreview.SetBinding(Panel.BackgroundProperty, b);
		}

		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}

		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}
	}
}
