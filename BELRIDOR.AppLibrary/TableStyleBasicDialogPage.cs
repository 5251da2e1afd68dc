/*
 * Dialog page titled "Table", with operations enabled, built on TableStyleBasicPageContent.
 */
namespace BELRIDOR.AppLibrary {
	public class TableStyleBasicDialogPage : DialogPage<TableStyleBasicPageContent> {
		public TableStyleBasicDialogPage() {
			Title = "Table";
			EnableOperations = true;
			InitializeComponent();
		}
	}
}
