/*
 * Lists the generated reports found in the default output folder, in a pane docked on the left.
 * CheckRefreshStatus compares the folder's change counter with the value last recorded and
 * refreshes when they differ. RefreshPane binds the grid to a lazy enumeration and sorts it. The
 * enumeration records the counter, loads each matching file, and yields only reports that loaded a
 * root and whose generated URL points to an existing file. The context menu and toolbar share
 * commands that work on the selected row, and SelectedUrl exposes that row's generated URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.WebAnalyticsLibrary;


namespace BELRIDOR.WebAnalyticsUILibrary
{
    // GeneratedReportsPane

    #region GeneratedReportsPane class

    public class GeneratedReportsPane : Pane
    {
        public enum ViewMode
        {
            List,
        }

        // Properties

        protected int LastChangeCount
        {
            get;
            set;
        }

        protected ViewMode CurrentViewMode
        {
            get;
            set;
        }

        public GeneratedReportExtendedDataGridView FilesView
        {
            get;
            private set;
        }

        public override IUrl SelectedUrl
        {
            get
            {
                // With no row selected this returns null, so commands that read SelectedUrl must
                // cope with no selection.
                if (FilesView.SelectedItem == null)
                {
                    return null;
                }

                return FilesView.SelectedItem.GeneratedUrl;
            }
        }

        // Create

        public GeneratedReportsPane()
        {
            Name = WebAnalyticsPaneNames.GeneratedReportsPaneName;
            DesiredDock = PaneDockStyle.Left;

            // Starting at -1 makes the first CheckRefreshStatus refresh the pane, unless the
            // folder's change count is itself -1.
            LastChangeCount = -1;

            // misc

            Title = "Generated Reports";
            ContextHelpId = "GeneratedReports_Window";
            EnableAutoFocus = true;
            EnableToolBar = true;

            // default view

            CurrentViewMode = ViewMode.List;
        }

        // BuildContextMenu

        public override void BuildContextMenu(ContextMenu menu)
        {
            new EditOpenCommand().AddTo(menu, this);
            Command.AddSeparator(menu);

            new EditDeleteCommand().AddTo(menu, this);
            Command.AddSeparator(menu);

            new ViewRefreshCommand().AddTo(menu, this);
            Command.AddSeparator(menu);

            new EditOpenFolderInWindowsExplorerCommand().AddTo(menu, this);

            new MenuSendSelectedToCommand().AddTo(menu, this);

            new FileMakeSelectedWritableCommand().AddTo(menu, this);

            // The debug command is added only in debug mode, after its own separator.
            if (GlobalVariables.IsInDebugMode == true)
            {
                Command.AddSeparator(menu);

                new MenuContextDebugCommand().AddTo(menu, this);
            }
        }

        // CreateContentControl

        protected override UIElement CreateContentControl()
        {
            FilesView = new GeneratedReportExtendedDataGridView();
            return FilesView;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        // Misc stuff

        protected override void InitializeToolBar(CustomToolBar item)
        {
            new MenuSendSelectedToCommand().AddTo(item, this);
            new ViewRefreshCommand().AddTo(item, this);
            new EditDeleteCommand().AddTo(item, this);
        }

        protected void Reconfigure()
        {
            RefreshPane();
        }

        // Data and refreshing

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();

            // For example, if 3 is recorded and the folder count is now 4, the pane refreshes. If
            // both are 4, nothing happens.
            if (LastChangeCount != GeneratedReportFile.DefaultOutputFolderChangeCount)
            {
                RefreshPane();
            }
        }

        protected override void RefreshPane()
        {
            base.RefreshPane();

            // ItemsSource receives an iterator, so files are read only when the grid enumerates
            // it, and each new enumeration reads them again.
            FilesView.Table.ItemsSource = EnumerateFiles();
            // The sort is applied again after every rebind: descending on DefaultSort.
            FilesView.Table.SortOn("DefaultSort", ListSortDirection.Descending);
        }

        protected IEnumerable<GeneratedReportFile> EnumerateFiles()
        {
            // The counter is recorded when enumeration starts, not when RefreshPane runs. A
            // missing folder still records it, so an empty pane is not refreshed again until the
            // count changes.
            LastChangeCount = GeneratedReportFile.DefaultOutputFolderChangeCount;

            if (FileSystem.Default.DoesFolderExist(GeneratedReportFile.DefaultOutputFolder) == true)
            {
                var list = FileSystem.Default.EnumerateFiles(
                    GeneratedReportFile.DefaultOutputFolder,
                    GeneratedReportFile.Extension.ToPatternList());

                foreach (var v in list)
                {
                    // only load them if they must be displayed;
                    // only display if it contains a valic generated report

                    GeneratedReportFile f = new GeneratedReportFile();

                    // Load failures are swallowed and the partly loaded object falls through to
                    // the check below, which filters it out.
                    try
                    {
                        f.Load(v);
                    }
                    catch (Exception)
                    {
                        // this can happen if, say, a report is under generation, but is incomplete
                    }

                    // All three conditions must hold. A report whose generated output file was
                    // deleted is hidden even though its own file loads.
                    if (f.Root != null && f.GeneratedUrl != null && f.GeneratedUrl.DoesFileExist() == true)
                    {
                        yield return f;
                    }
                }
            }
        }
    }

    #endregion
}
