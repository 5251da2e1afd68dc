/*
 * Specializes the analytics window for statistics reports and queries: it sets the embedded help
 * source, auto-opens the start page, and builds its own toolbar, Tools menu and start page. The
 * report and query templates feed both the new-file selector and, through their extension lists,
 * the open dialog filters, and CreateEditor1 maps a file's OpenAs value or extension back to
 * StatisticsAnalyticsEditor or QueryEditor. In non-release builds it also loads tooltip topics
 * from a fixed local document when that file exists.
 */
using System;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary { 
   public class StatisticsAnalyticsMdiEditor : AnalyticsMdiEditor {

      public StatisticsAnalyticsMdiEditor() {
         HelpSystemSource = new Url("embedded:$exe$/Help/Statistics.xamlhelpz");
         EnableAutoOpenStartPage = true;
      }

      protected override void InitializeComponent1() {
         base.InitializeComponent1();
         // The tooltip document is loaded only when the build is not a release and the file is on
         // disk; release builds skip even the existence check because of the short-circuit.
         Url runtimeToolTips = new Url(@"C:\TELDEDOR\StatisticsToolTips.docx");
         if (GlobalVariables.ReleaseStatus != ReleaseStatus.Release && runtimeToolTips.DoesFileExist()) {
            ToolTipManager.Default.LoadTopics(runtimeToolTips);
         }
      }

      /// <summary>
      /// Unlike the base start page, no new-query link is offered here.
      /// </summary>
      protected override void InitializeStartPage1(ItemsControl menu) {
         new FileNewReportCommand() {
            Text = "Create a new report template"
         }.AddTo(menu, this);
         new HelpPaneOpenTocPaneCommand() {
            Text = "Browse the help system"
         }.AddTo(menu, this);
      }

      protected override void InitializeToolBar(CustomToolBar item) {
         new ApplicationUpdateIsAvailableCommand().AddTo(item, this);
         new PaneOpenStartPagePaneCommand().AddTo(item, this);
         Command.AddSeparator(item);
         new FileNewReportCommand().AddTo(item, this);
         Command.AddSeparator(item);
         new FileOpenCommand().AddTo(item, this);
         Command.AddSeparator(item);
         new FileSaveCommand().AddTo(item, this);
         new FileSaveAllCommand().AddTo(item, this);
         Command.AddSeparator(item);
         new PaneOpenGeneratedReportsPaneCommand().AddTo(item, this);
         Command.AddSeparator(item);
         new ToggleWebAccessCommand().AddTo(item, this);
      }

      protected override void InitializeToolBarBottom(CustomToolBar item) {
         base.InitializeToolBarBottom(item);
      }

      protected override void InitializePaneDock1(PaneDock dock) {
         base.InitializePaneDock1(dock);
      }

      /// <summary>
      /// The three toggles go above a separator and the base Tools entries.
      /// </summary>
      protected override void BuildToolsMenu(CustomMenuItem item) { 
         new ToggleAutoLoginCommand().AddTo(item, this);
         new ToggleWebAccessCommand().AddTo(item, this);
         new ToggleEnableSchedulerCommand().AddTo(item, this);
         Command.AddSeparator(item);
         base.BuildToolsMenu(item);
      }
      
      /// <summary>
      /// Template is null and OpenAs equals Extension, so a url carrying this OpenAs value is
      /// routed by CreateEditor1 to StatisticsAnalyticsEditor.
      /// </summary>
      protected override NewFileTemplate CreateDefaultFileTemplate() {
         return new NewFileTemplate() {
            TemplateName = "Report Template",
            TemplateType = "Analysis",
            Template = null,
            Extension = FileExtensions.RalrarexStatisticsServer.DefaultExtension,
            OpenAs = FileExtensions.RalrarexStatisticsServer.DefaultExtension
         };
      }

      protected override NewFileTemplate CreateNewQueryTemplate() {
         return new NewFileTemplate() {
            TemplateName = "Query Document",
            TemplateType = "Analysis",
            Template = null,
            Extension = FileExtensions.RalrarexStatisticsQuery.DefaultExtension,
            OpenAs = FileExtensions.RalrarexStatisticsQuery.DefaultExtension
         };
      }

      /// <summary>
      /// The report template is added first and the query template second, ahead of whatever
      /// InitCoreTemplateSelector contributes.
      /// </summary>
      protected override void InitTemplateSelector1(TemplateSelector sel) {
         sel.Templates.Add(CreateDefaultFileTemplate());
         sel.Templates.Add(CreateNewQueryTemplate());
         base.InitCoreTemplateSelector(sel);
      }

      /// <summary>
      /// The first filter combines both extension lists, followed by one filter per type and then
      /// AddAll.
      /// </summary>
      protected override void InitOpenDialog(CustomOpenFileDialog dlg) {
         dlg.AddExtensionList("AppStats Files", FileExtensions.RalrarexStatisticsServer.Extensions, FileExtensions.RalrarexStatisticsQuery.Extensions);
         dlg.AddExtensionList(FileExtensions.RalrarexStatisticsServer.Type, new object[] { FileExtensions.RalrarexStatisticsServer.Extensions });
         dlg.AddExtensionList(FileExtensions.RalrarexStatisticsQuery.Type, new object[] { FileExtensions.RalrarexStatisticsQuery.Extensions });
         dlg.AddAll();
      }

      /// <summary>
      /// A url with no OpenAs is matched by its extension, while one with OpenAs set is matched
      /// against the default extensions. For example, a query file opened from disk has OpenAs
      /// null, so the third check picks QueryEditor; anything unmatched goes to the base.
      /// </summary>
      protected override Editor CreateEditor1(IUrl url) {
         if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexStatisticsServer.Extensions)) return new StatisticsAnalyticsEditor();
         if (url.OpenAs == FileExtensions.RalrarexStatisticsServer.DefaultExtension) return new StatisticsAnalyticsEditor();
         if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexStatisticsQuery.Extensions)) return new QueryEditor();
         if (url.OpenAs == FileExtensions.RalrarexStatisticsQuery.DefaultExtension) return new QueryEditor();
         return base.CreateEditor1(url);
      }
   }
}
