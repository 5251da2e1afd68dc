/*
 * A dialog page titled Advanced that works against an AnalyticsEditor. The constructor takes the
 * editor's property bag and turns off the page selector, scroll viewer, operations and automatic
 * dependent-control updates before building the page. InitializeComponent1 then gives that bag to
 * the content pane and has the pane add its pages for the calling editor.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AppAdvancedContainerDialogPage : DialogPageWithCaller<AppAdvancedContainerContentPane, AnalyticsEditor>
    {
        public AppAdvancedContainerDialogPage(AnalyticsEditor ed)
            : base(ed)
        {
            Title = "Advanced";
            base.PropertyBag = ed.PropertyBag;
            base.EnablePageSelector = false;
            base.EnableScrollViewer = false;
            base.EnableOperations = false;
            base.EnableAutoUpdateDependentControls = false;
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // The bag is handed to the content pane before AddPages runs.
            Content.PropertyBag = PropertyBag;
            Content.AddPages(this.Caller);
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
