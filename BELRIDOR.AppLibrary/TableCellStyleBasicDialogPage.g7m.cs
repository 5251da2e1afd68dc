/*
 * Sets up a cell style page titled "Cell" with operations enabled. After base component setup, the
 * text alignment list is filled from TextAlignmentUIValueCollection. Every other override passes
 * straight through to DialogPage.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	public class TableCellStyleBasicDialogPage : DialogPage<TableCellStyleBasicPageContent> {
		public TableCellStyleBasicDialogPage() {
			Title = "Cell";
			EnableOperations = true;
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			Content.sync_TextAlignment.ItemsSource = new TextAlignmentUIValueCollection(true, true);
		}

		protected override void InitialLoadFromBag() {
			base.InitialLoadFromBag();
		}

		protected override bool OnSelectedItemChanged(object c) {
			return base.OnSelectedItemChanged(c);
		}

		protected override bool OnTextChanged(object c) {
			return base.OnTextChanged(c);
		}

		protected override void OnPreviewKeyUp(System.Windows.Input.KeyEventArgs e) {
			base.OnPreviewKeyUp(e);
		}

		public override bool AcceptInput() {
			return base.AcceptInput();
		}

		public override bool ValidateInput() {
			return base.ValidateInput();
		}
	}
}
