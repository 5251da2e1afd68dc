/*
 * Dialog page titled "Styles" for picking the report stylesheet of an AnalyticsEditor. It builds a
 * preview and a table of stylesheet URLs, both named sync_XmlFile_Stylesheet. The table is filled
 * with two embedded system stylesheets, followed by the files in the user stylesheets folder
 * sorted by name. The Edit command opens a non-embedded stylesheet directly. For an embedded one,
 * it asks for a new location, copies the content there, reloads the table and opens the copy.
 */
using System.Windows;
using System.Windows.Documents;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class StyleSettingsDialogPage : DialogPageWithCaller<StyleSettingsPageContent, AnalyticsEditor>
	{
        /// <summary>
        /// The selected row of this table decides what the Edit command opens or copies.
        /// </summary>
        public UrlExtendedDataGridView StylesheetTable;
        public StylesheetPreview StylesheetPreview;

        public StyleSettingsDialogPage(AnalyticsEditor ed) : base(ed)
		{			
			Title = "Styles";

			EnableOperations = true;
			EnableAutoUpdateDependentControls = true;

			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

            StylesheetPreview = new StylesheetPreview();
            StylesheetPreview.Name = "sync_XmlFile_Stylesheet";
            Content._mStylesPreview.Children.Add(StylesheetPreview);

            StylesheetTable = new UrlExtendedDataGridView();
            var urlColumn = StylesheetTable.Table.AddUrlColumn("Stylesheet");
            urlColumn.Width = 250;
            StylesheetTable.Table.AddColumn("Folder", "Folder");
            StylesheetTable.Name = "sync_XmlFile_Stylesheet";
            // The synchronized value is the Url of the chosen row, not the row object itself.
            StylesheetTable.SyncValuePath = "Url";

            Content._mStylesDock.Children.Add(StylesheetTable);

            LoadTable();
		}

        private void LoadTable()
        {
            // The enumeration result is wrapped in an IUrlList, and sorting by name happens on
            // that wrapper.
            var stylesheets = FileSystem.Default.EnumerateAllFiles(XamlReportWriter.UserStylesheetsFolder);
            IUrlList list = new IUrlList(stylesheets);
            list.SortOnName();

            // Clearing first means that reloading after an Edit copy replaces the rows instead of
            // adding duplicates.
            StylesheetTable.LocalCollection.Clear();

            // The two embedded entries always come first under the "System Stylesheets" folder.
            // With three user files, for example, the table holds five rows: these two, then the
            // three sorted files.
            UIUrl url1 = new UIUrl("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/ReportStyles.xaml", "System Report Styles 1");
            url1.Folder = "System Stylesheets";
            StylesheetTable.LocalCollection.Add(url1);
            UIUrl url2 = new UIUrl("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/ReportStyles2.xaml", "System Report Styles 2");
            url2.Folder = "System Stylesheets";
            StylesheetTable.LocalCollection.Add(url2);

            foreach (IUrl foo in list)
            {
                StylesheetTable.LocalCollection.Add(new UIUrl(foo));
            }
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
            if (cc.IsItemCommand("Edit"))
            {
                return OnEditCommand(cc);
            }
            return base.OnCommand(cc);
		}

        protected bool OnEditCommand(CommandContext cc)
        {
            // During command-state updates only enablement is computed. Edit is enabled only while
            // a row is selected, and the execute path below relies on that selection.
            if (cc.InUpdate)
            {
                cc.IsEnabled = (StylesheetTable.SelectedItem != null);
                return true;
            }

            var url = StylesheetTable.SelectedItem.Url;
            // Any scheme other than "embedded" is treated as a file that can be edited in place.
            if (url.Scheme != "embedded")
            {
                MdiEditor.OpenFile(url, true);
                return true;
            }

            GenericDialog<CreateStylesheetDialogPage> dw = new GenericDialog<CreateStylesheetDialogPage>();
            dw.InitializeComponent();
            var outcome = dw.Run(this);
            // If the dialog is cancelled, the table and files stay unchanged.
            if (!outcome.IsTrue())
            {
                return false;
            }

            var input = FileSystem.Default.OpenFile(url);
            // The embedded stylesheet's content is written to the URL chosen in the dialog.
            FileSystem.Default.WriteUrl(input, dw.Page.NewUrl);

            // The table is reloaded so the new copy appears in it before the editor opens it.
            LoadTable();
            MdiEditor.OpenFile(dw.Page.NewUrl, true);

            return true;
        }

    }
}
