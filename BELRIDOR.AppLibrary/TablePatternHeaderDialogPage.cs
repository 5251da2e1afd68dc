/*
 * The base pattern page switched to the header groups, which also retitles the page.
 */
namespace BELRIDOR.AppLibrary
{
    public class TablePatternHeaderDialogPage : TablePatternBasicDialogPage
    {
        public TablePatternHeaderDialogPage()
            : base()
        {
            CurrentViewType = ViewType.Header;
        }
    }
}
