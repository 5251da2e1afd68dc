/*
 * Shows a read-only text box whose text says the selection has no editable properties, set after
 * the base page initialization step.
 */
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// 選択に編集可能なプロパティがないことを示すダイアログページ。
	/// </summary>
	public	class	NoPropertiesDialogPage : DialogPage<TextBox> {
		public	NoPropertiesDialogPage() {
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
			this.Content.IsReadOnly = true;
			this.Content.Text = "selection has no editable properties".Paren();
		}
	}
}
