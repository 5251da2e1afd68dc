/*
 * Settings page titled "Borders" that hosts BorderStyleBasicPageContent. Almost every override
 * here simply defers to the DialogPage base. The one added behaviour is the chrome margin command:
 * it opens a ChromePaddingDialogPage as a nested extension page and then runs the post-operation
 * hook.
 */
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary {
	public class BorderStyleBasicDialogPage: DialogPage<BorderStyleBasicPageContent> { 
		public BorderStyleBasicDialogPage() {			
			Title = "Borders";
			EnableOperations = true;
			StartupSize = new Size(369, 628);
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
		}

		#region InitialLoad From object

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

		// Called after operation performed
		protected override void OnPostOperation() {
			base.OnPostOperation();
		}

		// Update object from dialog content page
		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}

		/// <summary>
		/// Like the other command handlers, this is called once with cc.InUpdate set, to report
		/// that the command is always enabled, and again to carry it out.
		/// </summary>
		protected bool OnChromeMarginCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = true;
				return true;
			}

			var dlg = new ChromePaddingDialogPage();
			dlg.InitializeComponent();
			RunExtensionPage(dlg);
			// Runs only after RunExtensionPage returns, so the post-operation hook sees whatever
			// the nested padding page changed.
			OnPostOperation();
			return true;
		}

		public override bool OnCommand(CommandContext cc) {
			return base.OnCommand(cc);
		}
	}
}
