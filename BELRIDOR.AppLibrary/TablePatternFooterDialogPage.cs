/*
 * The base pattern page switched to the footer groups, which also retitles the page.
 */
namespace BELRIDOR.AppLibrary
{
    public class TablePatternFooterDialogPage : TablePatternBasicDialogPage
    {
        public TablePatternFooterDialogPage()
            : base()
        {
            CurrentViewType = ViewType.Footer;
        }
    }
}
