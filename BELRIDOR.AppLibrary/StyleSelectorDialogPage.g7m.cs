/*
 * Lists styles in StyleTable, with a combo box that switches between defined and used styles. The
 * selected table style is reported as the "LevelStyle" operation. LastOwner, together with the
 * table's loaded list and target, lets InitialLoadFromBag skip reloading when nothing has changed.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary {
	public class StyleSelectorDialogPage : DialogPage<StyleSelectorPageContent> {
		public override bool OnCommand(CommandContext cc) {
			return base.OnCommand(cc);
		}

		public StyleListDataGridView StyleTable { get; internal set; }
		public object LastOwner { get; internal set; }

		public StyleSelectorDialogPage() {
			Title = "Style";
			EnableOperations = true;
			EnableScrollViewer = false;
			InitializeComponent();
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
			Content.registry_first_StyleList.AddComboBoxItem("Defined Styles", StyleList.Defined);
			Content.registry_first_StyleList.AddComboBoxItem("Used Styles", StyleList.Used);
			StyleTable = new StyleListDataGridView();
			Content._mBody.Children.Add(StyleTable);
		}

		protected override void InitialLoadFromBag() {
			// The table is reloaded unless no refresh is needed, a list is already loaded, and
			// both CustomApplication.OperateOn and Owner match the last load.
			if ((!NeedsRefresh) && StyleTable.LoadedList != null && StyleTable.LoadedOperateOn == CustomApplication.OperateOn && Owner == LastOwner) { }
			else {
				OnSelectedItemChanged(Content.registry_first_StyleList);
			}
			LastOwner = Owner;
			// Any bag value that is not a Style, null included, clears the table selection.
			object ls = PropertyBag["LevelStyle"];
			if (ls is Style) {
				StyleTable.SelectedStyle = (Style)ls;
			}
			else { StyleTable.SelectedStyle = null; }
			base.InitialLoadFromBag();
		}

		protected override bool OnSelectedItemChanged(object c) {
			if (c == Content.registry_first_StyleList) {
				try {
					// WithinLoading is raised around LoadTable and lowered in finally, so the
					// counter returns to its previous value even if loading throws.
					WithinLoading++;
					StyleTable.LoadTable(Content.registry_first_StyleList.GetControlValue(StyleList.Defined));
				}
				finally {
					WithinLoading--;
				}
				return true;
			}
			else if (c == StyleTable) {
				// A change of table selection is forwarded at once as the "LevelStyle" operation
				// with the selected style, which may be null.
				RunOperation("LevelStyle", StyleTable.SelectedStyle);
				return true;
			}
			return base.OnSelectedItemChanged(c);
		}

		protected override bool OnTextChanged(object c) {
			return base.OnTextChanged(c);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e) {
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
