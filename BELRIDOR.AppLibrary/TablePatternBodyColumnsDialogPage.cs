/*
 * The base pattern page switched to the body column groups, which also retitles the page.
 */
namespace BELRIDOR.AppLibrary
{
    public class TablePatternBodyColumnsDialogPage : TablePatternBasicDialogPage
    {
        public TablePatternBodyColumnsDialogPage()
            : base()
        {
            CurrentViewType = ViewType.BodyColumns;
        }
    }
}
