/*
 * Sets up a dialog page titled Query for the caller's query editor. On setup it fills the date
 * range list and adds a QueryView to the view panel. On initial load it binds the feed selector to
 * the caller's data feed entries. Refresh checks and input changes then switch controls on or off
 * from the current state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class QueryBasicDialogPage : DialogPageWithCaller<QueryBasicPageContent, QueryEditor>
    {
        public QueryView QueryView { get; private set; }

        public QueryBasicDialogPage(QueryEditor ed)
            : base(ed)
        {
            this.Title = "Query";

            this.EnableOperations = true;
            this.EnableScrollViewer = false;
            this.EnableAutoUpdateDependentControls = true;

            this.InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // The date range list must be filled here, because OnInputChanged reads the selected
            // range from it as a DateRange.
            Content.sync_XmlFile_DateRange.ItemsSource = (IEnumerable)new DateRangeUIValueCollection();

            this.QueryView = new QueryView();
            this.QueryView.Name = "sync_XmlFile_Query";
            Content._mView.Children.Add(this.QueryView);

            Content._mBottom.MorphIntoSplitter();
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
            this.Content.sync_SelectedFeed.ItemsSource = this.Caller.DataFeed.UserEntries;
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
            // Both property panels are enabled only while the caller's data feed holds a login
            // token, and are disabled when it is null.
            Content._mProps.IsEnabled = this.Caller.DataFeed.LoginToken != null;
            Content._mProps2.IsEnabled = this.Caller.DataFeed.LoginToken != null;
        }

        protected override void OnInputChanged(object c)
        {
            DateRange dt = Content.sync_XmlFile_DateRange.GetControlEnum<DateRange>();
            // With Custom both date fields are enabled, with UniqueVisitors only the start date
            // is, and with any other range both are disabled.
            Content.sync_XmlFile_StartDate.IsEnabled = dt == DateRange.Custom || dt == DateRange.UniqueVisitors;
            Content.sync_XmlFile_EndDate.IsEnabled = dt == DateRange.Custom;

            base.OnInputChanged(c);
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
