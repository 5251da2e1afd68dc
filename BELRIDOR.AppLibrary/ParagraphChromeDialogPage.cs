using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
    {
    /// <summary>
    /// Dialog page for choosing the chrome, a Border style drawn around the paragraph.
    /// </summary>
    public class ParagraphChromeDialogPage : ChromeStyleDialogPage<ParagraphChromePageContent>
        {
        /// <summary>
        /// Hands the base page the content's _mBody as the panel it uses for Body.
        /// </summary>
        protected override Panel Body
            {
            get { return Content._mBody; }
            }
        }
    }
