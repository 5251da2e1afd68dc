/*
 * Dialog page titled "Check Box" that shows CheckBoxBasicPageContent, with operations enabled
 * before InitializeComponent runs.
 */
namespace BELRIDOR.AppLibrary
{
    #region Dialog Page: Check Box
    public class CheckBoxBasicDialogPage : DialogPage<CheckBoxBasicPageContent>
    {
        public CheckBoxBasicDialogPage()
        {
            Title = "Check Box";
            EnableOperations = true;
            InitializeComponent();
        }
    }
    #endregion
}
