/*
 * Specializes the analytics editor for statistics files. New documents are allocated as
 * StatisticsWebAnalyticsFile, and reports are built by a StatisticsReportComposer, which depends
 * on receiving that file type. The editor also lays out its settings pages as a tree and validates
 * only the report settings page before settings are accepted. When saving, it offers the
 * statistics extension.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class StatisticsAnalyticsEditor : AnalyticsEditor
    {
        public StatisticsAnalyticsEditor ()
        {
        }

        /// <summary>
        /// The url is not used; every document this editor allocates is a
        /// StatisticsWebAnalyticsFile.
        /// </summary>
        protected override WebAnalyticsFile AllocXmlFile (IUrl url)
        {
            var file = new StatisticsWebAnalyticsFile ();
            return (file);
        }

        /// <summary>
        /// The cast requires afile to be a StatisticsWebAnalyticsFile, which is the type
        /// AllocXmlFile produces; any other file type makes the cast throw.
        /// </summary>
        protected override IReportComposer CreateComposer(GenerationType gt, ExecContext exe, ReportType t, IUrl target, WebAnalyticsFile afile, DataFeed feed)
        {
            var comp = new StatisticsReportComposer(exe, t, target, (StatisticsWebAnalyticsFile)afile, feed);
            comp.GenerationType = gt;
            return comp;
        }

        protected override void InitializeComponent1 ()
        {
            base.InitializeComponent1 ();
        }

        protected override void InitializeToolBar (CustomToolBar item)
        {
            base.InitializeToolBar (item);
        }

        protected override void InitializeToolBarBottom (CustomToolBar item)
        {
            base.InitializeToolBarBottom (item);
        }

        protected override void InitializePaneDock1(PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        protected override void InitializePageSelector(PageSelector selector)
        {
            var p1 = new AppReportSettingsDialogPage (this);
            selector.AddPage (p1);
            var p2 = new AppSectionsDialogPage (this);
            selector.AddPage (p2);

            var p3 = new TeldedorAccountDialogPage(this);
            selector.AddPage(p3);
            
            var p4 = new SchedulerDialogPage (this);
            selector.AddPage(p4);
            

            var p6 = new AppSettingsContainerDialogPage(this);
            selector.AddPage(p6);
            var p7 = new AppAdvancedContainerDialogPage(this);
            selector.AddPage(p7);

            selector.SelectorStyle = PageSelectorStyle.Tree;
        }

        /// <summary>
        /// Only the report settings page is checked. If that page is not in the selector, the
        /// settings pass.
        /// </summary>
        protected override bool OnValidateSettings()
        {
            var p1 = PageSelector.GetPage<AppReportSettingsDialogPage>();
            if (p1 != null)
            {
                if (p1.ValidateInput() == false)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// The save method is ignored. Only the statistics file type is listed, and AddAll is added
        /// after it.
        /// </summary>
        protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
        {
            dlg.AddExtensionList(
                FileExtensions.RalrarexStatisticsServer.Type, FileExtensions.RalrarexStatisticsServer.DefaultExtension);
            dlg.AddAll();
        }
    }
}
