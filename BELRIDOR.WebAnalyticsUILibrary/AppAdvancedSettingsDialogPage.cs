/*
 * Defines the "Settings" dialog page for an AnalyticsEditor, whose content holds a report type
 * control filled from ReportTypeUIValueCollection. Apart from the constructor and
 * InitializeComponent1, every override only calls its base version.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AppAdvancedSettingsDialogPage : DialogPageWithCaller<AppAdvancedSettingsPageContent, AnalyticsEditor>
    {
        public AppAdvancedSettingsDialogPage(AnalyticsEditor ed) : base(ed)
		{
			Title = "Settings";

			EnableOperations = true;

            EnableAutoUpdateDependentControls = false;

			InitializeComponent();
        }


        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            // This runs after the base initialization, and each call gives the report type control
            // a freshly built collection as its items.
            Content.sync_XmlFile_ReportType.ItemsSource = new ReportTypeUIValueCollection();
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
