namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// Dialog page for the margins and the padding a style sets.
	/// </summary>
	public class StyleMarginsAndPaddingDialogPage : DialogPage<StyleMarginsAndPaddingPageContent> {
		public StyleMarginsAndPaddingDialogPage() {
			// Title of this page; the content type comes from the generic base.
			Title = "Margins";
			EnableOperations = true;
			InitializeComponent();
		}
	}
}
