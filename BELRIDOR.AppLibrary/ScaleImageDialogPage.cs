using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page for scaling an image by percentage, width or height.
	/// </summary>

	public class ScaleImageDialogPage : DialogPage<ScaleImagePageContent>
	{
		/// <summary>
		/// Common Command Handler
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}

		public ScaleImageDialogPage()
		{
			this.StartupSize = new System.Windows.Size (365, 329);

			this.DialogTitle = "Scale Image";

			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes the controls in this dialog
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
		}

		/// <summary>
		/// Load all settings into the controls from the properybag. Override this method and put calls here to get your dialog to be
		/// stateful. (i.e. to run the same as last time you opened it)
		/// </summary>
		protected override void LoadSettings1()
		{
			base.LoadSettings1 ();
		}

		/// <summary>
		/// Use this to change dependencies or enable/disable states during user input, in addition to implementing the LoadSettings() method.
		/// </summary>
		/// <param name="c">The control causing the input change</param>
		protected override void OnInputChanged(object c)
		{
			// Each entry box is enabled only while its option is checked, and this is set before
			// the base handler runs.
			Content.registry_all_HeightBox.IsEnabled = Content.registry_all_Height.IsChecked.IsTrue();
			Content.registry_all_WidthBox.IsEnabled = Content.registry_all_Width.IsChecked.IsTrue();
			Content.registry_all_PercentBox.IsEnabled = Content.registry_all_Percent.IsChecked.IsTrue();
			base.OnInputChanged(c);
		}

		/// <summary>
		/// Called only if the user clicks the 'OK' button, ensuring that the settings will be saved only if the user really wanted to do that. 
		/// </summary>
		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}

		/// <summary>
		/// Scales the image of <paramref name="doc"/> by the selected percentage, width or height.
		/// Returns null if no option is selected.
		/// </summary>
		public BitmapSource Transform(ImageDocument doc)
		{
			// Options are checked in the order percent, width, height, and the first checked one
			// wins.
			if (Content.registry_all_Percent.IsChecked.IsTrue())
			{
				double d = Content.registry_all_PercentBox.GetControlDouble(1);
				// The percentage is divided by 100 and applied to both axes: 50 gives a factor of
				// 0.5 horizontally and vertically.
				return doc.Scale(d / 100, d / 100);
			}
			if (Content.registry_all_Width.IsChecked.IsTrue())
			{
				double d = Content.registry_all_WidthBox.GetControlDouble(1);
				return doc.ScaleToWidth(d);
			}
			if (Content.registry_all_Height.IsChecked.IsTrue())
			{
				double d = Content.registry_all_HeightBox.GetControlDouble(1);
				return doc.ScaleToHeight(d);
			}
			// Reached only when no option is checked.
			return null;
		}
		
		/// <summary>
		/// Called before the AcceptInput method once the user has hit the OK button. Put code here that might be needed to check for validity.
		/// Return false if your dialog runs into problems and the settings can not be accepted.
		/// </summary>
		public override bool ValidateInput()
		{
			// Only the checked option's box is validated; unchecked boxes may hold any text.
			if (Content.registry_all_Percent.IsChecked.IsTrue()
				  && !ValidateInteger(Content.registry_all_PercentBox, 1, 100, true))
			{
				return false;
			}
			if (Content.registry_all_Width.IsChecked.IsTrue()
				  && !ValidateInteger(Content.registry_all_WidthBox, 1, 10000, true))
			{
				return false;
			}
			if (Content.registry_all_Height.IsChecked.IsTrue()
				  && !ValidateInteger(Content.registry_all_HeightBox, 1, 10000, true))
			{
				return false;
			}
			return base.ValidateInput();
		}
	}
}
