/*
 * A dialog page that hosts DocumentStyleBasicPageContent, titled "Page", with operations enabled.
 * Every override here only calls the base member and returns its result, so command handling,
 * loading from the bag, change notifications, key handling, validation and acceptance all behave
 * as in DialogPage.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DocumentStyleBasicDialogPage : DialogPage<DocumentStyleBasicPageContent>
    {
        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        /// <summary>
        /// Title and EnableOperations are assigned before InitializeComponent runs; keep any new
        /// settings ahead of that call.
        /// </summary>
        public DocumentStyleBasicDialogPage()
        {
            this.Title = "Page";
            this.EnableOperations = true;
            this.InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();           
        }

        protected override bool OnSelectedItemChanged(object c)
        {
            return base.OnSelectedItemChanged(c);
        }

        protected override bool OnTextChanged(object c)
        {
            return base.OnTextChanged(c);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
        }

        public override bool AcceptInput()
        {
            return base.AcceptInput();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }
    }
}
