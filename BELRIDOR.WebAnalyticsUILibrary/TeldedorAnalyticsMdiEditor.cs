/*
 * Sets up the main multi-document window for the analytics application: the help and tooltip
 * sources, the start page, the file and tools menus, the toolbar, the refer-a-friend text, the
 * new-file templates and the open dialog filters. CreateEditor1 routes opened files: workbook,
 * server and archive files go to TeldedorAnalyticsEditor and query files go to QueryEditor.
 * Several choices depend on shared global state. Builds other than release builds may load help
 * and tooltips from local files and show extra commands. Query commands appear only when
 * Branding.Name is Brand.TeldedorReporting.
 */
using System.Text;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System;
using System.Windows;
using BELRIDOR.ChartLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class TeldedorAnalyticsMdiEditor : AnalyticsMdiEditor
    {
        /// <summary>
        /// Help comes from the embedded help package. The local help document replaces it only when
        /// this is not a release build and that file exists.
        /// </summary>
        public TeldedorAnalyticsMdiEditor ()
        {
            HelpSystemSource = "embedded:BELRIDOR.WebAnalyticsUILibrary/Help/Analytics.xamlhelpz".ToUrl ();
            IUrl url = @"C:\TELDEDOR\AnalyticsHelpSystem.docx".ToUrl ();
            if (GlobalVariables.ReleaseStatus != ReleaseStatus.ReleaseBuild && url.DoesFileExist ())
            {
                HelpSystemSource = url;
            }

            EnableAutoOpenStartPage = true;
        }

        protected override void InitializeComponent1 ()
        {
            base.InitializeComponent1 ();
            // Tooltip topics load from exactly one source: the local document in non-release
            // builds when it exists, and the embedded tooltip file otherwise.
            IUrl url = @"C:\TELDEDOR\AnalyticsToolTips.docx".ToUrl ();
            if (GlobalVariables.ReleaseStatus != ReleaseStatus.ReleaseBuild && url.DoesFileExist ())
            {
                ToolTipManager.Default.LoadTopics (url);
            }
            else
            {
                ToolTipManager.Default.LoadTopics ("embedded:BELRIDOR.WebAnalyticsUILibrary/Help/AnalyticsToolTips.xaml".ToUrl ());
            }
        }

        /// <summary>
        /// The new-query entry is added only for the TeldedorReporting brand, while report creation
        /// and help browsing are always listed.
        /// </summary>
        protected override void InitializeStartPage1 (ItemsControl menu)
        {
            new FileNewReportCommand {Text = "Create a new report template"}.AddTo (menu, this);
            if (Branding.Name == Brand.TeldedorReporting)
            {
                new FileNewQueryCommand { Text = "Create a new query" }.AddTo(menu, this);
            }
            
            new HelpPaneOpenTocPaneCommand {Text = "Browse the help system"}.AddTo (menu, this);
        }

        protected override void BuildFileMenuSaveAsPart (CustomMenuItem item)
        {
            Command.AddSeparator (item);

            new FileSaveCommand ().AddTo (item, this);
            new FileSaveAsCommand ().AddTo (item, this);
            new FileSaveToCommand ().AddTo (item, this);
            new FileSaveAllCommand ().AddTo (item, this);
            Command.AddSeparator (item);
            new FileSaveArchiveCommand ().AddTo (item, this);
        }

        /// <summary>
        /// The toolbar holds, in groups split by separators: update notice and start page, the
        /// new-file commands, open, the save commands, the generated reports pane, and then the web
        /// access and scheduler toggles. The base toolbar setup is not called here.
        /// </summary>
        protected override void InitializeToolBar (CustomToolBar item)
        {
            new ApplicationUpdateIsAvailableCommand ().AddTo (item, this);
            new PaneOpenStartPagePaneCommand().AddTo(item, this);
            Command.AddSeparator (item);
            new FileNewReportCommand ().AddTo (item, this);
            if (Branding.Name == Brand.TeldedorReporting)
            {
                new FileNewQueryCommand().AddTo(item, this);
            }

            Command.AddSeparator (item);
            new FileOpenCommand ().AddTo (item, this);
            Command.AddSeparator (item);
            new FileSaveCommand ().AddTo (item, this);
            new FileSaveAllCommand ().AddTo (item, this);
            Command.AddSeparator (item);
            new PaneOpenGeneratedReportsPaneCommand ().AddTo (item, this);
            Command.AddSeparator (item);
            new ToggleWebAccessCommand ().AddTo (item, this);
            new ToggleEnableSchedulerCommand ().AddTo (item, this);
        }

        protected override void InitializeToolBarBottom (CustomToolBar item)
        {
            base.InitializeToolBarBottom (item);
        }

        protected override void InitializePaneDock1 (PaneDock dock)
        {
            base.InitializePaneDock1 (dock);
        }

        /// <summary>
        /// The literal 33 fills the days slot of the caption body, and TeldedorCash.TimeName names
        /// what is earned. The message body is built line by line using the program and company
        /// names from GlobalVariables.
        /// </summary>
        protected override void InitializeReferFriendDialog (ReferFriendDialogPage page)
        {
            page.ReferCaption = "Refer a friend and earn {0}!".Fmt (TeldedorCash.TimeName);
            page.ReferCaptionBody = "You will earn up to {0} days of {1} for each friend that signs up and starts to use {2}.".Fmt (
                33, TeldedorCash.TimeName,
                GlobalVariables.ProgramShortTitle);

            var sb = new StringBuilder ();
            sb.AppendLine ("Hi!");
            sb.AppendLine ("I really like this {0} program by {1}.".Fmt (
                GlobalVariables.ProgramShortTitle, GlobalVariables.Company));

            sb.AppendLine ("It is definitly the best tool for analyzing web sites on the market.");

            sb.AppendLine ("Go to their web site http://www.product-site.example and check out the feature set.");
            sb.AppendLine ("To download a copy, goto http://www.product-site.example/downloads.");

            sb.AppendLine ();
            sb.AppendLine (
                "If you start using it, please enter my email address in the \"referred by\" field on their account setup page.");

            page.Message = sb.ToString ();
        }

        /// <summary>
        /// Template stays null, and Extension and OpenAs both take the server file type's default
        /// extension.
        /// </summary>
        protected override NewFileTemplate CreateDefaultFileTemplate ()
        {
            return new NewFileTemplate
                       {
                           TemplateName = "Report Template",
                           TemplateType = "Analysis",
                           Template = null,
                           Extension = FileExtensions.RalrarexAnalyticsServer.DefaultExtension,
                           OpenAs = FileExtensions.RalrarexAnalyticsServer.DefaultExtension
                       };
        }

        protected override NewFileTemplate CreateNewQueryTemplate()
        {
            return new NewFileTemplate
            {
                TemplateName = "Query Document",
                TemplateType = "Analysis",
                Template = null,
                Extension = FileExtensions.RalrarexAnalyticsQuery.DefaultExtension,
                OpenAs = FileExtensions.RalrarexAnalyticsQuery.DefaultExtension
            };
        }

        /// <summary>
        /// The report template is added first, then the query template, then the core templates.
        /// </summary>
        protected override void InitTemplateSelector1 (TemplateSelector sel)
        {
            sel.Templates.Add (CreateDefaultFileTemplate());
            sel.Templates.Add (CreateNewQueryTemplate ());
            InitCoreTemplateSelector (sel);
        }

        /// <summary>
        /// The combined filter covering server, query and archive extensions comes first, followed
        /// by one filter per type. Excel files are offered only outside release builds, and AddAll
        /// closes the list.
        /// </summary>
        protected override void InitOpenDialog (CustomOpenFileDialog dlg)
        {
            dlg.AddExtensionList ("TELDEDOR Files", FileExtensions.RalrarexAnalyticsServer.Extensions, FileExtensions.RalrarexAnalyticsQuery.Extensions, FileExtensions.RalrarexAnalyticsArchive.Extensions);
            dlg.AddExtensionList (FileExtensions.RalrarexAnalyticsServer.Type, FileExtensions.RalrarexAnalyticsServer.Extensions);
            dlg.AddExtensionList (FileExtensions.RalrarexAnalyticsQuery.Type, FileExtensions.RalrarexAnalyticsQuery.Extensions);
            dlg.AddExtensionList (FileExtensions.RalrarexAnalyticsArchive.Type, FileExtensions.RalrarexAnalyticsArchive.Extensions);
            if (GlobalVariables.ReleaseStatus != ReleaseStatus.ReleaseBuild)
            {
                dlg.AddExtensionList (FileExtensions.MsOfficeExcel.Type, FileExtensions.MsOfficeExcel.Extensions);
            }
            dlg.AddAll ();
        }

        /// <summary>
        /// An explicit OpenAs value decides the editor, and the file extension is consulted only
        /// when OpenAs is null. Example: a file with a query extension but with OpenAs set to the
        /// server default extension gets a TeldedorAnalyticsEditor, because the query-extension
        /// test needs OpenAs to be null. Excel files are routed here in every build, although the
        /// open dialog lists them only outside release builds. Anything unmatched goes to the base
        /// implementation.
        /// </summary>
        protected override Editor CreateEditor1 (IUrl url)
        {
            if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.MsOfficeExcel.Extensions))
            {
                return new TeldedorAnalyticsEditor ();
            }
            if (url.OpenAs == FileExtensions.MsOfficeExcel.DefaultExtension)
            {
                return new TeldedorAnalyticsEditor ();
            }

            if (url.OpenAs == null && url.HasExtensionIn (FileExtensions.RalrarexAnalyticsServer.Extensions))
            {
                return new TeldedorAnalyticsEditor ();
            }
            if (url.OpenAs == FileExtensions.RalrarexAnalyticsServer.DefaultExtension)
            {
                return new TeldedorAnalyticsEditor ();
            }

            if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexAnalyticsArchive.Extensions))
            {
                return new TeldedorAnalyticsEditor();
            }
            if (url.OpenAs == FileExtensions.RalrarexAnalyticsArchive.DefaultExtension)
            {
                return new TeldedorAnalyticsEditor();
            }

            // Query files are the only case here that gets a QueryEditor.
            if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexAnalyticsQuery.Extensions))
            {
                return new QueryEditor ();
            }
            if (url.OpenAs == FileExtensions.RalrarexAnalyticsQuery.DefaultExtension)
            {
                return new QueryEditor ();
            }

            return base.CreateEditor1 (url);
        }

        /// <summary>
        /// The free-of-charge and batch download commands appear only outside release builds. The
        /// base tools menu items follow after a separator.
        /// </summary>
        protected override void BuildToolsMenu (CustomMenuItem item)
        {
            new ToggleAutoLoginCommand ().AddTo (item, this);
            new ToggleWebAccessCommand ().AddTo (item, this);
            new ToggleEnableSchedulerCommand ().AddTo (item, this);
            if (GlobalVariables.ReleaseStatus != ReleaseStatus.ReleaseBuild)
            {
                new ToggleFreeOfChargeCommand ().AddTo (item, this);
            }
            Command.AddSeparator (item);
            new BatchTestCommand ().AddTo (item, this);
            if (GlobalVariables.ReleaseStatus != ReleaseStatus.ReleaseBuild)
            {
                new BatchDownloadCommand().AddTo(item, this);
            }
            Command.AddSeparator(item);
            base.BuildToolsMenu (item);
        }
    }
}
