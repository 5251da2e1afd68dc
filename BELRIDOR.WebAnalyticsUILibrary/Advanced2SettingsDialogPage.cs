/*
 * Builds the "Advanced Options" settings page for an AnalyticsEditor caller. It fills the
 * report-type and minimum-pageviews pick lists and shows the developer-only section only when the
 * caller is a developer. The command, validation, input-change and refresh overrides only pass
 * through to the base page.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    // Advanced2SettingsDialogPage

    #region Advanced2SettingsDialogPage class

    public class Advanced2SettingsDialogPage : DialogPageWithCaller<Advanced2SettingsPageContent, AnalyticsEditor>
	{
		// Command related

		public override bool OnCommand(CommandContext cc)
		{
            return base.OnCommand(cc);
		}

		// Create

		public Advanced2SettingsDialogPage(AnalyticsEditor ed) : base(ed)
		{
			Title = "Advanced Options";

			EnableOperations = true;
			EnableAutoUpdateDependentControls = false;

            // The title and both flags are assigned before InitializeComponent runs, so they are
            // already set while it executes.
            InitializeComponent();
		}

		// InitializeComponent1

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            // Each list gets a new collection instance, so no item source is shared between two
            // open dialogs.
            Content.sync_XmlFile_ReportType.ItemsSource = new ReportTypeUIValueCollection();
            Content.sync_XmlFile_MinPageviews.ItemsSource = new MinPageviewsUIValueCollection();
        }

        // Load/Save

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();

            // This page sets the developer-only section's visibility only here, at initial load.
            // Later input changes do not re-evaluate it.
            Content._mDeveloperOnly.SetVisible(Caller.IsDeveloper);
        }

        // Validate/changes

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void OnInputChanged(object c)
        {
            base.OnInputChanged(c);
        }

        // RefreshStatus

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
        }
    }

    #endregion
}
