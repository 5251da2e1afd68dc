/*
 * Page titled "Basic" for a tree entry. Its Browse item opens a XAML file picker, makes the chosen
 * file relative to BaseUrl, and writes that path into the NavigateUri field.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class TreeEntryBasicDialogPage : DialogPage<TreeEntryBasicPageContent> {
		protected bool OnBrowseCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}

			// The using block disposes the file dialog after the choice has been read.
			using (CustomOpenFileDialog dlg = new CustomOpenFileDialog("BrowseLink")) {
				dlg.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.Extensions);
				var rslt = dlg.Run(this);
				// A null or false result leaves the field unchanged.
				if (rslt != null && rslt.Value) {
					var file = dlg.SelectedFile;
					// Making the path relative to BaseUrl keeps the stored link tied to the page's
					// base location.
					var rel = file.ToRelative(BaseUrl);
					Content.sync_attribute_NavigateUri.SetControlValue(rel.ToFileSystemPath());
				}
			}
			return true;
		}

		public override bool OnCommand(CommandContext cc) {
			if (cc.IsItemCommand("Browse")) {
				return OnBrowseCommand(cc);
			}

			return base.OnCommand(cc);
		}

		public TreeEntryBasicDialogPage() {			
			Title = "Basic";
			InitializeComponent();
		}

		protected override void InitializeComponent1() {		
			base.InitializeComponent1();
		}	

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}
	}
}
