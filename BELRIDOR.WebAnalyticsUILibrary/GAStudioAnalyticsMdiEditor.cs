/*
 * Sets up the main window for the query-only variant: help source, start page, toolbar, Tools
 * menu, open-file filter, which editor opens a file, and the new-file templates. Each member
 * overrides a hook of AnalyticsMdiEditor, and the base class decides when each one is called.
 * CreateEditor1 opens four query extension families, and the GAStudio query OpenAs value, in a
 * QueryEditor; every other url goes to the base. The new-query template and the default template
 * are the same, so both ways of creating a file give the same query document.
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
    public class GAStudioAnalyticsMdiEditor : AnalyticsMdiEditor
    {
        protected override void BuildToolsMenu(CustomMenuItem item)
        {
            // The auto-login toggle and its separator are added before base.BuildToolsMenu runs,
            // so they sit above the base Tools entries.
            new ToggleAutoLoginCommand().AddTo(item,this);
            Command.AddSeparator(item);

            base.BuildToolsMenu(item);
        }


        #region Constructor - Destructor
        public GAStudioAnalyticsMdiEditor()
        {
            HelpSystemSource = new Url("embedded:$exe$/Help/GAStudio.xamlhelpz");
            EnableAutoOpenStartPage = true;
        }


        #endregion

        protected override void InitializeComponent1()
        {
            // The base setup runs first. Tooltip topics are loaded only when the release status is
            // not Archive and the file at this fixed local path exists; otherwise this step is
            // skipped without error.
            base.InitializeComponent1();

            var U1 = new Url(@"C:\TELDEDOR\GAStudioToolTips.docx");
            if(GlobalVariables.ReleaseStatus!=BELRIDOR.FoundationLibrary.ReleaseStatus.Archive && U1.DoesFileExist())
            {
                ToolTipManager.Default.LoadTopics(U1);
            }
        }

        protected override void InitializeStartPage1(ItemsControl menu)
        {
            new FileNewQueryCommand()
            {
                Text = "Create a new query",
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

            new FileNewQueryCommand().AddTo(item,this);
            Command.AddSeparator(item);


            new FileOpenCommand().AddTo(item,this);
            Command.AddSeparator(item);

            new FileSaveCommand().AddTo(item,this);
            new FileSaveAllCommand().AddTo(item,this);
        }
        protected override void InitializeToolBarBottom(CustomToolBar item)
        {
            base.InitializeToolBarBottom(item);
        }

        protected override void InitializePaneDock1(PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        #region Overrides
        protected override void InitOpenDialog(CustomOpenFileDialog dlg)
        {
            // The dialog filters only on GAStudio query extensions, plus the all-files entry,
            // although CreateEditor1 also accepts three other query families.
            dlg.AddExtensionList(FileExtensions.RalrarexGAStudioQuery.Type,
                FileExtensions.RalrarexGAStudioQuery.Extensions);

            dlg.AddAll();
        }

        protected override Editor CreateEditor1(IUrl url)
        {
            // An explicit OpenAs wins over the extension, because every extension check here
            // requires OpenAs to be null. For example, a url with OpenAs null and an extension in
            // the HelpStats query list gets a QueryEditor, while one with another OpenAs value
            // goes to the base.
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexGAStudioQuery.Extensions))
            {
                return(new QueryEditor());
            }
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexAnalyticsQuery.Extensions))
            {
                return(new QueryEditor());
            }
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexHelpStatsQuery.Extensions))
            {
                return(new QueryEditor());
            }
            if(url.OpenAs==null && url.HasExtensionIn(FileExtensions.RalrarexStatisticsQuery.Extensions))
            {
                return(new QueryEditor());
            }
            if(url.OpenAs==FileExtensions.RalrarexGAStudioQuery.DefaultExtension)
            {
                return(new QueryEditor());
            }

            return(base.CreateEditor1(url));
        }

        protected override NewFileTemplate CreateNewQueryTemplate()
        {
            // This reuses the default template, so a new query and a new default file are the same
            // document type.
            return(CreateDefaultFileTemplate());
        }
        protected override NewFileTemplate CreateDefaultFileTemplate()
        {
            // Extension and OpenAs are both the GAStudio query default extension, which matches
            // the OpenAs branch in CreateEditor1 that returns a QueryEditor.
            return(new NewFileTemplate()
            {
                TemplateName = "Query Document",
                TemplateType = "Analysis",
                Template = null,
                Extension = FileExtensions.RalrarexGAStudioQuery.DefaultExtension,
                OpenAs = FileExtensions.RalrarexGAStudioQuery.DefaultExtension
            });
        }
        protected override void InitTemplateSelector1(TemplateSelector sel)
        {
            // The query template is added before the core templates from the base.
            sel.Templates.Add(CreateDefaultFileTemplate());

            base.InitCoreTemplateSelector(sel);
        }
        #endregion
    }

}
