/*
 * Settings page titled "Borders" that hosts TablePatternBorderPageContent. Most overrides defer to
 * the DialogPage base. OnCommand intercepts the "BorderColor" item command and opens a
 * TextColorDialogPage as a nested extension page.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary {
	public class TablePatternBorderDialogPage : DialogPage<TablePatternBorderPageContent> {
		public TablePatternBorderDialogPage() {
			Title = "Borders";
			EnableOperations = true;
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
		}

		#region InitialLoad From object
		// Called after object is stored into Content
		protected override void InitialLoadFromBag() {
			base.InitialLoadFromBag();
		}

		#endregion InitialLoad From object
		#region OnXXXChange Event Handlers

		protected override bool OnSelectedItemChanged(object c) {
			return base.OnSelectedItemChanged(c);
		}

		protected override bool OnTextChanged(object c) {
			return base.OnTextChanged(c);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e) {
			base.OnPreviewKeyUp(e);
		}

		#endregion OnXXXChange Event Handlers
		// Update object from dialog content page
		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}

		public override bool OnCommand(CommandContext cc) {
			// Only the "BorderColor" item is handled here; every other command goes to the base
			// page.
			if (cc.IsItemCommand("BorderColor")) {
				return OnBorderColorCommand(cc);
			}
			return base.OnCommand(cc);
		}

		/// <summary>
		/// Always enabled in the update pass.
		/// </summary>
		protected bool OnBorderColorCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}

			var dlg = new TextColorDialogPage();
			dlg.InitializeComponent();
			// Set after InitializeComponent and before the page runs, so the color page works on
			// border paths only.
			dlg.UsePathList = TextColorDialogPage.PathList.BordersOnly;
			RunExtensionPage(dlg);
			return true;
		}
	}
}
