namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Dialog page for the border thickness and padding of a block or a table cell.
    /// </summary>
    public class TextBlockBorderDialogPage : DialogPage<TextBlockBorderPageContent>
    {
        public TextBlockBorderDialogPage() {
            // Also opened by the Borders command of the table cell page.
            Title = "Borders";
            EnableOperations = true;
            InitializeComponent();
        }
    }
}
