/*
 * Container page titled "Settings" that hosts an AnalyticsEditor's settings pages inside one
 * content pane. It shares the editor's PropertyBag, passes that same bag to the pane and asks the
 * pane to add its pages for the editor. The page selector, scroll viewer, operations and
 * auto-update are all turned off on the container.
 */
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class SettingsContainerDialogPage : DialogPageWithCaller<SettingsContainerContentPane, AnalyticsEditor>
    {
        public SettingsContainerDialogPage(AnalyticsEditor ed) : base(ed)
        {
            Title = "Settings";
            // This is set before InitializeComponent, because InitializeComponent1 copies this bag
            // into Content.
            PropertyBag = ed.PropertyBag;

            EnablePageSelector = false;
            EnableScrollViewer = false;
            EnableOperations = false;
            EnableAutoUpdateDependentControls = false;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            Content.PropertyBag = PropertyBag;
            Content.AddPages(Caller);
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
