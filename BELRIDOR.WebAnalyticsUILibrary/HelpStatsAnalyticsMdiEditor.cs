/*
 * Sets up the main window for the report-server variant. Server files open in a
 * HelpStatsAnalyticsEditor and HelpStats query files in a QueryEditor; every other url goes to the
 * base. There are two templates, one for a report and one for a query, and each has an OpenAs
 * value that CreateEditor1 maps back to the matching editor. The toolbar adds the
 * generated-reports pane and a web-access toggle. The Tools menu adds auto-login, web-access and
 * scheduler toggles, so the web-access toggle is reachable from both places.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using System.Xml.Linq;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;


namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class HelpStatsAnalyticsMdiEditor : AnalyticsMdiEditor
    {
        #region Overrides
        protected override void InitOpenDialog(CustomOpenFileDialog dlg)
        {
            // A combined entry for server and query extensions comes first, then one entry for
            // each kind alone, then all files.
            dlg.AddExtensionList("HelpStats Files",FileExtensions.RalrarexHelpStatsServer.Extensions,
                FileExtensions.RalrarexHelpStatsQuery.Extensions);
            dlg.AddExtensionList(FileExtensions.RalrarexHelpStatsServer.Type,
                FileExtensions.RalrarexHelpStatsServer.Extensions);
            dlg.AddExtensionList(FileExtensions.RalrarexHelpStatsQuery.Type,
                FileExtensions.RalrarexHelpStatsQuery.Extensions);
            dlg.AddAll();
        }

        protected override Editor CreateEditor1(IUrl url)
        {
            // With OpenAs null the extension decides, and server extensions are checked before
            // query ones, so an extension found in both lists would open in a
            // HelpStatsAnalyticsEditor. With OpenAs set to the query default extension, a
            // QueryEditor is returned whatever the file's real extension is.
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexHelpStatsServer.Extensions))
            {
                return(new HelpStatsAnalyticsEditor());
            }
            if(url.OpenAs==FileExtensions.RalrarexHelpStatsServer.DefaultExtension)
            {
                return(new HelpStatsAnalyticsEditor());
            }
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexHelpStatsQuery.Extensions))
            {
                return(new QueryEditor());
            }
            if(url.OpenAs==FileExtensions.RalrarexHelpStatsQuery.DefaultExtension)
            {
                return(new QueryEditor());
            }

            return(base.CreateEditor1(url));
        }

        protected override NewFileTemplate CreateDefaultFileTemplate()
        {

            // Extension and OpenAs are both the server default extension, which the OpenAs check
            // in CreateEditor1 maps to a HelpStatsAnalyticsEditor.
            return(new NewFileTemplate()
            {
                TemplateName = "Report Template",
                TemplateType = "Analysis",
                Template = null,
                Extension = FileExtensions.RalrarexHelpStatsServer.DefaultExtension,
                OpenAs = FileExtensions.RalrarexHelpStatsServer.DefaultExtension
            });
        }
        protected override NewFileTemplate CreateNewQueryTemplate()
        {
            // Extension and OpenAs are both the query default extension, which the OpenAs check in
            // CreateEditor1 maps to a QueryEditor.
            return(new NewFileTemplate()
            {
                TemplateName = "Query Document",
                TemplateType = "Analysis",
                Template = null,
                Extension = FileExtensions.RalrarexHelpStatsQuery.DefaultExtension,
                OpenAs = FileExtensions.RalrarexHelpStatsQuery.DefaultExtension
            });
        }
        protected override void InitTemplateSelector1(TemplateSelector sel)
        {
            // The report template is added first, the query template second, and then the core
            // templates from the base.
            sel.Templates.Add(CreateDefaultFileTemplate());
            sel.Templates.Add(CreateNewQueryTemplate());

            base.InitCoreTemplateSelector(sel);
        }

        #endregion

        #region Constructor - Destructor
        public HelpStatsAnalyticsMdiEditor()
        {
            HelpSystemSource = new Url("embedded:$exe$/Help/HelpStats.xamlhelpz");
            EnableAutoOpenStartPage = true;

        }


        #endregion

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            var U1 = new Url(@"C:\TELDEDOR\HelpStatsToolTips.docx");
            // Tooltip topics load only when the release status is not Archive and the file at this
            // fixed local path exists; otherwise the step is skipped.
            if(GlobalVariables.ReleaseStatus!=BELRIDOR.FoundationLibrary.ReleaseStatus.Archive && U1.DoesFileExist())
            {
                ToolTipManager.Default.LoadTopics(U1);
            }
        }


        protected override void InitializeStartPage1(ItemsControl menu)
        {
            // The start page offers a new report here, not a new query.
            new FileNewReportCommand()
            {
                Text = "Create a new report",
            }.AddTo(menu,this);

            new HelpPaneOpenTocPaneCommand()
            {
                Text = "Browse the help system",
            }.AddTo(menu,this);
        }

        protected override void InitializeToolBar(CustomToolBar item)
        {
            new ApplicationUpdateIsAvailableCommand().AddTo(item,this);
            new PaneOpenStartPagePaneCommand().AddTo(item,this);
            Command.AddSeparator(item);

            new FileNewReportCommand().AddTo(item,this);
            Command.AddSeparator(item);


            new FileOpenCommand().AddTo(item,this);
            Command.AddSeparator(item);

            new FileSaveCommand().AddTo(item,this);
            new FileSaveAllCommand().AddTo(item,this);
            Command.AddSeparator(item);

            // The pane for generated reports gets its own group between separators, after the save
            // commands.
            new PaneOpenGeneratedReportsPaneCommand().AddTo(item,this);
            Command.AddSeparator(item);

            new ToggleWebAccessCommand().AddTo(item,this);
        }
        protected override void InitializeToolBarBottom(CustomToolBar item)
        {
            base.InitializeToolBarBottom(item);
        }

        protected override void InitializePaneDock1(PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        protected override void BuildToolsMenu(CustomMenuItem item)
        {
            // These three toggles and a separator are added before base.BuildToolsMenu runs, so
            // they appear above the base Tools entries.
            new ToggleAutoLoginCommand().AddTo(item,this);
            new ToggleWebAccessCommand().AddTo(item,this);
            new ToggleEnableSchedulerCommand().AddTo(item,this);
            Command.AddSeparator(item);

            base.BuildToolsMenu(item);
        }

    }
}
