using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page for picking a named color; the picked color is the selection of the color table,
	/// none after Reset.
	/// </summary>
	public class PickColorDialogPage : DialogPage<PickColorPageContent>
	{
		public UIBrushListDataGridView ColorTable { get; internal set; }

		/// <summary>
		/// The color selected when the page opens; set it before InitializeComponent.
		/// </summary>
		public Color? SelectedColor { get; set; }

		public PickColorDialogPage() {
			Title = "Color";
			EnableScrollViewer = false;
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();

			ColorTable = new UIBrushListDataGridView();
			Content._mBody.Children.Add(ColorTable);
			ColorTable.LoadTable(BrushList.Named);

			// A color with no match in the named list still shows in the preview, with no row
			// selected.
			if (SelectedColor != null) {
				// The loop stops at the first match, so the first row with that color is the one
				// selected.
				foreach (UIBrush b in ColorTable.Items) {
					if (b.PrimarySystemColor == SelectedColor.Value) {
						ColorTable.SelectedColor = b;
						break;
					}
				}
				Content._mPreview.Fill = new SolidColorBrush(SelectedColor.Value);
			}
		}

		/// <summary>
		/// Keeps the preview in step with the table selection; changes from other controls go to
		/// the base.
		/// </summary>
		protected override bool OnSelectedItemChanged(object c) {
			if (c == ColorTable) {
				Content._mPreview.Fill = ColorTable.SelectedBrush;
				return true;
			}
			return base.OnSelectedItemChanged(c);
		}

		public override bool OnCommand(CommandContext cc) {
			if (cc.IsItemCommand("Reset"))
				return OnResetCommand(cc);
			return base.OnCommand(cc);
		}

		protected bool OnResetCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Reset is enabled only while a row is selected.
				cc.IsEnabled = ColorTable.SelectedItem != null;
				return true;
			}
			ColorTable.SelectedItem = null;
			Content._mPreview.Fill = null;
			return true;
		}
	}
}
