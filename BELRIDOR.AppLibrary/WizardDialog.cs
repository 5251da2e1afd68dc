/*
 * A dialog built on a WizardDialogPage whose PageSelector holds the pages. InitializePages runs at
 * the end of initialization, after which the selected page, if any, gets
 * OnBecameCurrentWizardPageCore. The "PreviousPage" and "NextPage" item commands move the
 * selection along each page's PreviousWizardPage and NextWizardPage links.
 */
using FL = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    // For a more sophisticated wizard dialog derive a class from WizardDialog
    // and override the method InitializePages.
    public class WizardDialog : Dialog
    {
        public WizardDialogPage RootPage
        {
            // The constructor hands the base dialog a WizardDialogPage, which this cast expects
            // Page to be.
            get { return (WizardDialogPage)Page; }
        }
        public PageSelector PageSelector
        {
            get { return RootPage.PageContentSelector; }
        }
        public WizardDialog()
            : base(new WizardDialogPage())
        {
        }
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }
        protected override void EndInitializeComponent1()
        {
            base.EndInitializeComponent1();
            // The pages must exist before the initially selected page is notified, hence this
            // order.
            this.InitializePages();
            if (this.PageSelector.SelectedPage != null)
                this.PageSelector.SelectedPage.OnBecameCurrentWizardPageCore();
        }

        protected virtual void InitializePages()
        {
        }

        /// <summary>
        /// Going back moves the selection without validating the current page's input.
        /// </summary>
        protected bool OnWizardPreviousPageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = this.PageSelector.SelectedPage != null && this.PageSelector.SelectedPage.PreviousWizardPage != null;
                return true;
            }
            this.PageSelector.SelectedPage = this.PageSelector.SelectedPage.PreviousWizardPage;
            return true;
        }
        protected bool OnWizardNextPageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = this.PageSelector.SelectedPage != null && this.PageSelector.SelectedPage.NextWizardPage != null;
                return true;
            }
            // A page that fails ValidateInput keeps the selection where it is and marks the
            // command as aborted.
            if (this.PageSelector.SelectedPage.ValidateInput() == false)
            { cc.IsAborted = true; return true; }
            this.PageSelector.SelectedPage = this.PageSelector.SelectedPage.NextWizardPage;
            return true;
        }
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.IsItemCommand("PreviousPage"))
                return this.OnWizardPreviousPageCommand(cc);
            else if (cc.IsItemCommand("NextPage"))
                return this.OnWizardNextPageCommand(cc);
            else
                return base.OnCommand(cc);
        }
    }
}
