/*
 * Specializes AnalyticsEditor for help statistics. It allocates StatisticsWebAnalyticsFile
 * documents and builds StatisticsReportComposer instances to generate reports from them. It offers
 * six settings pages in a combo-box selector. Settings validation consults only the help report
 * page, and the save dialog offers the help-stats server extension plus the entry from AddAll. The
 * toolbar, pane dock and component initializers only defer to the base class.
 */
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class HelpStatsAnalyticsEditor : AnalyticsEditor
    {
        #region Allocation

        public HelpStatsAnalyticsEditor()
            : base()
        {
        }

        /// <summary>
        /// The url is ignored, and every allocation returns a new StatisticsWebAnalyticsFile, which
        /// CreateComposer later relies on.
        /// </summary>
        protected override WebAnalyticsFile AllocXmlFile(IUrl url)
        {
            return new StatisticsWebAnalyticsFile();
        }

        protected override IReportComposer CreateComposer(GenerationType gt, ExecContext exe, ReportType t, IUrl target, WebAnalyticsFile afile, DataFeed feed)
        {
            // The cast requires afile to be a StatisticsWebAnalyticsFile, as AllocXmlFile
            // produces; any other WebAnalyticsFile throws InvalidCastException here.
            StatisticsReportComposer c = new StatisticsReportComposer(exe, t, target, (StatisticsWebAnalyticsFile)afile, feed);
            c.GenerationType = gt;

            return c;
        }

        #endregion

        #region FrameworkPage

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        #endregion

        #region Toolbar

        protected override void InitializeToolBar(AppLibrary.CustomToolBar item)
        {
            base.InitializeToolBar(item);
     
        }

        protected override void InitializeToolBarBottom(AppLibrary.CustomToolBar item)
        {
            base.InitializeToolBarBottom(item);
        }

        #endregion

        #region PaneDock

        protected override void InitializePaneDock1(AppLibrary.PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        #endregion

        #region PageSelector


        /// <summary>
        /// Pages are added in this order, and the selector style is set only after all six have
        /// been added.
        /// </summary>
        protected override void InitializePageSelector(AppLibrary.PageSelector selector)
        {
            HelpReportSettingsDialogPage helpReportPage = new HelpReportSettingsDialogPage(this);
            selector.AddPage(helpReportPage);

            HelpSectionsDialogPage helpSections = new HelpSectionsDialogPage(this);
            selector.AddPage(helpSections);

            TeldedorAccountDialogPage accountPage = new TeldedorAccountDialogPage(this);
            selector.AddPage(accountPage);

            SchedulerDialogPage schMgm = new SchedulerDialogPage(this);
            selector.AddPage(schMgm);

            AppSettingsContainerDialogPage settContMgm = new AppSettingsContainerDialogPage(this);
            selector.AddPage(settContMgm);

            AppAdvancedContainerDialogPage advContMgm = new AppAdvancedContainerDialogPage(this);
            selector.AddPage(advContMgm);

            selector.SelectorStyle = AppLibrary.PageSelectorStyle.ComboBoxStyle;
        }

        #endregion

        protected override bool OnValidateSettings()
        {
            // A null page counts as valid, so the result is false only when the help report page
            // exists and its ValidateInput fails.
            HelpReportSettingsDialogPage helpReport = PageSelector.GetPage<HelpReportSettingsDialogPage>();
            if (helpReport!=null && !helpReport.ValidateInput())
            {
                return false;
            }

            return true;
        }

        #region Save
        protected override void InitSaveDialog(AppLibrary.CustomSaveFileDialog dlg, AppLibrary.SaveMethod method)
        {
            // The method argument is ignored, so every save method gets the same filter list.
            dlg.AddExtensionList(FileExtensions.RalrarexHelpStatsServer.Type, FileExtensions.RalrarexHelpStatsServer.DefaultExtension);
            dlg.AddAll();
        }
        #endregion
    }
}
