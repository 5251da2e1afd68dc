/*
 * Specializes AnalyticsEditor with five settings pages shown in a combo-box selector and a save
 * dialog filtered to the analytics server extension. File allocation, report composition and
 * settings validation are not overridden, so the base class behavior applies. The toolbar, pane
 * dock and component initializers only call their base versions.
 */
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class TeldedorAnalyticsEditor : AnalyticsEditor
    {

        /// <summary>
        /// The save method is ignored; the analytics server filter is added first, then the entry
        /// added by AddAll.
        /// </summary>
        protected override void InitSaveDialog(AppLibrary.CustomSaveFileDialog dlg, AppLibrary.SaveMethod method)
        {
            dlg.AddExtensionList(FileExtensions.RalrarexAnalyticsServer.Type, FileExtensions.RalrarexAnalyticsServer.DefaultExtension);
            dlg.AddAll();
        }

        public TeldedorAnalyticsEditor() : base()
        {
        }

        #region FrameworkPage

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

        }

        #endregion

        #region Toolbar

        protected override void InitializeToolBar(BELRIDOR.AppLibrary.CustomToolBar item)
        {
            base.InitializeToolBar(item);
        }

        protected override void InitializeToolBarBottom(BELRIDOR.AppLibrary.CustomToolBar item)
        {
            base.InitializeToolBarBottom(item);
        }

        #endregion

        #region PaneDock

        protected override void InitializePaneDock1(BELRIDOR.AppLibrary.PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        #endregion

        #region PageSelector


        protected override void InitializePageSelector(BELRIDOR.AppLibrary.PageSelector selector)
        {
            // The account page comes first in the selector, followed by the server, report,
            // settings container and scheduler pages.
            TeldedorAccountDialogPage accountPage = new TeldedorAccountDialogPage(this);
            selector.AddPage(accountPage);


            ServerSettingsDialogPage serverSettingsPage = new ServerSettingsDialogPage(this);
            selector.AddPage(serverSettingsPage);

            ReportSettingsDialogPage reportSettingsPage = new ReportSettingsDialogPage(this);
            selector.AddPage(reportSettingsPage);

            SettingsContainerDialogPage settConMgm = new SettingsContainerDialogPage(this);
            selector.AddPage(settConMgm);
            

            SchedulerDialogPage schMgm = new SchedulerDialogPage(this);
            selector.AddPage(schMgm);

            // The style is set after the pages are added, as in HelpStatsAnalyticsEditor.
            selector.SelectorStyle = BELRIDOR.AppLibrary.PageSelectorStyle.ComboBoxStyle;
        }

        #endregion
    }
}
