/*
 * A dialog page that hosts ImageSourceBasicPageContent, titled "Image", with operations enabled.
 * Its overrides only call the base members.
 */
namespace BELRIDOR.AppLibrary
{
    public class ImageSourceBasicDialogPage : DialogPage<ImageSourceBasicPageContent>
    {
        public ImageSourceBasicDialogPage()
        {
            this.Title = "Image";
            this.EnableOperations = true;
            // Opens 431 wide and 627 high; this is set before InitializeComponent, like the title.
            this.StartupSize = new System.Windows.Size(431, 627);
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
