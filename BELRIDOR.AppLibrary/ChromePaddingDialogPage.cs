namespace BELRIDOR.AppLibrary
{
   /// <summary>
   /// Dialog page for the margins and the padding of the chrome.
   /// </summary>
   public class ChromePaddingDialogPage : DialogPage<ChromePaddingPageContent>
   {
      public ChromePaddingDialogPage()
      {
         this.Title = "Margins";
         this.EnableOperations = true;
         // Title and EnableOperations are set before the page content is built.
         InitializeComponent();
      }
   }
}
