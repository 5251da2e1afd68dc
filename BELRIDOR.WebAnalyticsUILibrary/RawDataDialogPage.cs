/*
 * Lists the data feed's cached tables in one grid and the rows of the selected table in a second
 * grid, with the table's query in a QueryView. CheckRefreshStatus reloads that list, sorted by
 * table name, only when the feed's change count differs from the last one seen. The WithinLoading
 * counter is raised during the reload so that the selection handlers ignore it. Selecting a table
 * rebuilds the row grid with one column per data column. OnCommand sends five named commands to
 * handlers. In update mode each handler only sets whether its command is enabled; otherwise it
 * runs it.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class RawDataDialogPage : DialogPageWithCaller<RawDataPageContent, AnalyticsEditor>
    {
        public RawDataDialogPage(AnalyticsEditor ed) :
            base(ed)
        {
            Title = "Data";
            // Starting at -1 makes the first CheckRefreshStatus load the list, unless the feed's
            // count is itself -1.
            LastChangeCount = -1;
            EnableOperations = true;
            EnableAutoUpdateDependentControls = false;
            EnableScrollViewer = false;

            InitializeComponent();
        }

        public ExtendedDataGridView<TableCacheFile> TableList { get; private set; }
        public ExtendedDataGridView<DataRow> Table { get; private set; }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            TableList = new ExtendedDataGridView<TableCacheFile>();
            // Each column binds to the named TableCacheFile property, with the given header and
            // width; the query column is given no width.
            TableList.Table.AddColumn("LongTableName", "Table name", 300);
            TableList.Table.AddColumn("RowCount", "Row#", 50);
            TableList.Table.AddColumn("PrettyDownloadTime", "Download Time", 50);
            TableList.Table.AddColumn("UIQuery", "Query");
            TableList.EnableEmptyNote = true;
            TableList.NoteText = "there are no cached tables".Paren();
            TableList.Table.SelectionChanged += Table_SelectionChanged;
            Content._mTableList.Children.Add(TableList);

            Table = new ExtendedDataGridView<DataRow>();
            Content._mTable.Children.Add(Table);
            Table.Table.SelectionChanged += DataTable_SelectionChanged;
            QueryView = new QueryView(true);
            Content._mQuery.Children.Add(QueryView);

            Content._mBottom.MorphIntoSplitter();
        }

        private int LastChangeCount { get; set; }
        public QueryView QueryView { get; private set; }

        private void Table_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Selection changes caused by CheckRefreshStatus replacing the item sources are
            // ignored here, so a reload does not read cached data.
            if (WithinLoading > 0)
            {
                return;
            }

            // Columns are cleared first because each cached table has its own column set, rebuilt
            // below from the DataTable.
            Table.Table.ResetColumns();
            var n = TableList.SelectedItem;
            // With no table selected, both the query view and the row grid are emptied.
            if (n == null)
            {
                QueryView.Query = null;
                Table.Table.ItemsSource = null;
                return;
            }
            // AcquireCachedData can yield null. The query is still shown in that case, but the row
            // grid stays empty.
            var dt = n.AcquireCachedData();
            QueryView.Query = n.Query;
            if (dt == null)
            {
                Table.Table.ItemsSource = null;
                return;
            }

            foreach (DataColumn c in dt.Columns)
            {
                // The binding path is the bracketed column name, and the header is the plain name.
                Table.Table.AddColumn(c.ColumnName.Bracket(), c.ColumnName);
            }

            Table.Table.ItemsSource = dt.DataRows;
        }

        private void DataTable_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (WithinLoading > 0)
            {
                return;
            }
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        public override Boolean ValidateInput()
        {
            return base.ValidateInput();
        }

        protected override void CheckRefreshStatus()
        {
            base.CheckRefreshStatus();
            // Reloads only when the change count has moved, so repeated refresh checks leave the
            // current selection and grids alone.
            if (LastChangeCount != Caller.DataFeed.ChangeCount)
            {
                LastChangeCount = Caller.DataFeed.ChangeCount;
                // Raised before the sources are replaced, so both SelectionChanged handlers return
                // early while the list is rebuilt.
                WithinLoading++;
                {
                    try
                    {
                        // The query and row grid are cleared first because the old selection goes
                        // away once the list is replaced.
                        QueryView.Query = null;
                        Table.Table.ItemsSource = null;
                        TableList.Table.ItemsSource = Caller.DataFeed.EnumerateCachedTables().OrderBy(p => p.TableName);
                    }
                    catch (Exception)
                    {
                    }
                }
                WithinLoading--;
            }
        }

        protected Boolean OnClearCacheCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Enabled only when at least one cached table is listed and the feed has a cache
                // id.
                cc.IsEnabled = TableList.Items.Count() > 0 && Caller.DataFeed.CacheId != null;
                return true;
            }

            UM.Format("Confirm deleting all the cached tables?");
            // Cancelling the confirmation marks the command as aborted and deletes nothing.
            if (!UM.ConfirmOKCancel())
            {
                cc.IsAborted = true;
                return true;
            }

            UM.TryDeleteFolder(Caller.DataFeed.GetCacheFolder(Caller.DataFeed.CacheId));
            // Raising the change count makes the next CheckRefreshStatus reload the list from the
            // feed.
            Caller.DataFeed.ChangeCount++;

            return true;
        }

        protected Boolean OnCreateQueryCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = TableList.SelectedItem!=null;
                return true;
            }

            var f = new WebQueryFile();
            // QueryBuilder parses the selected table's query to supply the start date, end date
            // and feed id. Date range and user name come from the editor's analytics file.
            var n = new QueryBuilder(TableList.SelectedItem.Query);
            f.StartDate = n.StartDate;
            f.EndDate = n.EndDate;
            f.DateRange = Caller.AnalyticsFile.DateRange;
            f.UserName = Caller.AnalyticsFile.UserName;
            f.Feed = n.Id;
            f.Provider = Provider.Eyeviewer;
            f.Query = TableList.SelectedItem.Query;
            var name = TableList.SelectedItem.TableName.ToFileName();
            // Falls back to "Untitled" when the table name yields no file name.
            if (name.IsNull())
            {
                name = "Untitled";
            }
            
            var ext = FileExtensions.RalrarexAnalyticsQuery.DefaultExtension;
            // The file extension depends on the brand: the statistics brand gets the statistics
            // query extension.
            if (Branding.Name == Brand.Statistics)
            {
                ext = FileExtensions.RalrarexStatisticsQuery.DefaultExtension;
            }
            // The file goes in the default web file folder, is saved under the URL returned by
            // GenerateUniqueUrl, and is then opened through MdiEditor.
            IUrl u = WebBaseFile.DefaultFolder.AddFile(name, ext);
            u = FileSystem.Default.GenerateUniqueUrl(u);
            f.Save(u);
            MdiEditor.OpenFile(u, true);

            return true;
        }

        protected Boolean OnCopyQueryCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = TableList.SelectedItem != null;
                return true;
            }

            Clipboard.SetText(TableList.SelectedItem.Query);
            UM.Format("Table query was successfully copied to the clipboard");
            UM.ConfirmOK();

            return true;
        }


        protected Boolean OnCopyTableCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = TableList.SelectedItem != null;
                return true;
            }

            // The cached data is acquired again from the selected table and converted to CSV text
            // for the clipboard.
            Clipboard.SetText(TableList.SelectedItem.AcquireCachedData().ToCSV());
            UM.Format("Table data was successfully copied to the clipboard");
            UM.ConfirmOK();

            return true;
        }

        protected Boolean OnSendTableCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = TableList.SelectedItem != null;
                return true;
            }

            var name = TableList.SelectedItem.TableName.ToFileName();
            // The CSV is written to a temporary file named after the table, and that file is
            // passed to TrySendFile.
            var u = FileSystem.Default.GenerateTemporary(name, "csv");
            FileSystem.Default.WriteUrl(TableList.SelectedItem.AcquireCachedData().ToCSV(), u);
            UM.TrySendFile(null, u);

            return true;
        }
        public override Boolean OnCommand(CommandContext cc)
        {
            // Command names are checked in turn. A matched handler always returns true, and
            // anything unmatched goes to the base class.
            if (cc.IsItemCommand("ClearCache"))
            {
                return OnClearCacheCommand(cc);
            }
            if (cc.IsItemCommand("SendTable"))
            {
                return OnSendTableCommand(cc);
            }
            if (cc.IsItemCommand("CopyTable"))
            {
                return OnCopyTableCommand(cc);
            }
            if (cc.IsItemCommand("CopyQuery"))
            {
                return OnCopyQueryCommand(cc);
            }
            if (cc.IsItemCommand("CreateQuery"))
            {
                return OnCreateQueryCommand(cc);
            }
            return base.OnCommand(cc);
        }
    }
}
