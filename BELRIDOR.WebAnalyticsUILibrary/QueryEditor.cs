/*
 * A query editor for web analytics query files, built around a DataFeed that holds the login
 * token, user name and provider. The Execute Query, SendTable and Login commands reach their
 * handlers through OnCommand. Executing a query logs in first when there is no token, resolves the
 * feed and builds a query string. It then downloads a data table inside a progress dialog and
 * stores the result on the query file. The result page shows that result, and the SendTable
 * command exports it as CSV.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class QueryEditor : Editor
    {
        public DataFeed DataFeed
        {
            get;
            set;
        }

        /// <summary>
        /// Looks up QueryFile.Feed among DataFeed.UserEntries by name and falls back to the first
        /// entry when Feed is empty or nothing matches, or to null when there are no entries. For
        /// example, with Feed "X" and no entry named "X", the first entry comes back while Feed
        /// still holds "X".
        /// </summary>
        public AccountEntry SelectedFeed
        {
            get
            {
                if (QueryFile.Feed.IsNull())
                    return DataFeed.UserEntries.FirstOrDefault();
                var p = DataFeed.UserEntries.Where<AccountEntry>(p1 => p1.HasName(QueryFile.Feed)).FirstOrDefault();
                if (p != null)
                    return p;
                return DataFeed.UserEntries.FirstOrDefault();
            }
            set
            {
                if (value != null)
                    QueryFile.Feed = value.WebPropertyId;
                else
                    QueryFile.Feed = null;
            }
        }

        /// <summary>
        /// Works as a toggle. In the update pass it shows as checked while a token exists. When
        /// run, it clears an existing token, or otherwise opens the login dialog.
        /// </summary>
        protected bool OnLoginCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = (DataFeed.LoginToken == null) ? false : true;
                return true;
            }
            if (DataFeed.LoginToken != null)
            {
                DataFeed.LoginToken = null;
                return true;
            }
            Login(false);
            return true;
        }

        /// <summary>
        /// The user name and provider are copied from the query file before the dialog runs, so the
        /// dialog works on the current file's account. Returns false when the dialog result is not
        /// true.
        /// </summary>
        private bool Login(bool autoLogin)
        {
            var page = PageSelector.GetPage<QueryBasicDialogPage>();
            DataFeed.UserName = QueryFile.ComputedUserName;
            DataFeed.Provider = QueryFile.Provider;
            GenericDialog<LoginDialogPage> dlg = new GenericDialog<LoginDialogPage>();
            dlg.InitializeComponent();
            dlg.Page.DataFeed = this.DataFeed;
            if (autoLogin)
            {
                // Auto-login closes the dialog with success as soon as it first activates, but
                // only if the saved-password control holds a value; otherwise the user sees the
                // dialog as usual.
                dlg.WindowFirstTimeActivated += delegate 
                {
                    if (!dlg.Page.Content.registry_true_SavePassword.GetControlString().IsNull())
                        dlg.CloseWithResult(true);
                };
            }
            var result = dlg.Run(this);
            if (!result.IsTrue())
                return false;
            DataFeed.Provider = QueryFile.Provider;
            // With no feed stored, SelectedFeed yields the first user entry, so a new file gets
            // the first account's property id after logging in.
            if (QueryFile.Feed == null && SelectedFeed != null)
                QueryFile.Feed = SelectedFeed.WebPropertyId;
            // The basic page was fetched before the dialog ran so it can reload from the bag and
            // show the new login state.
            page.ReloadFromBag();
            return true;
        }

        protected bool OnExecuteQueryCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                return true;
            }
            if (DataFeed.LoginToken == null)
                Login(false);
            // The token is checked again because the user may have cancelled the login; the
            // command is then marked aborted rather than running without a token.
            if (DataFeed.LoginToken == null)
            {
                cc.IsAborted = true;
                return true;
            }
            if (QueryFile.FirstDate == null)
                DataFeed.TryDownloadFirstEntry(QueryFile);
            DataFeed.Provider = QueryFile.Provider;
            var resultPage = PageSelector.GetPage<QueryResultDialogPage>();
            
            // Writes the resolved feed back, so an empty or unmatched Feed becomes the first
            // entry's id before it goes into the query string.
            if (SelectedFeed != null)
                QueryFile.Feed = SelectedFeed.WebPropertyId;
            // The query string combines the stored query with the computed start and end dates and
            // the feed id.
            QueryBuilder builder = new QueryBuilder(QueryFile.Query);
            builder.StartDate = QueryFile.RawComputedStartDate;
            builder.EndDate = QueryFile.RawComputedEndDate;
            builder.Id = QueryFile.Feed;
            var qstring = builder.ToString();
            GenericDialog<ExecuteQueryDialogPage> dlg = new GenericDialog<ExecuteQueryDialogPage>(InitMode.Mode1);
            dlg.Page.ThreadActionName = "Query Execution";
            // Only a WebException is caught. In that case LastResult and LastQuery keep their old
            // values, and the dialog close and error message are sent through
            // Dispatcher.BeginInvoke.
            dlg.Page.ThreadAction = () =>
            {
                try
                {
                    var rpt = DataFeed.DownloadDataTable(qstring);
                    QueryFile.LastResult = rpt;
                    QueryFile.LastQuery = qstring;
                }
                catch (WebException ex)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            dlg.CloseWithResult(false);
                            UM.Format("An error occurred. \n\nA bad query? \n\nInternal error message = {0}", ex.Message);
                            UM.ConfirmOK();
                        }));
                }
            };
            bool? result = dlg.Run(this);
            // On success the document is marked modified, the result page is selected and filled,
            // and the table is put on the clipboard as tab-separated text.
            if (result.IsTrue())
            {
                ++ModifiedStatus;
                PageSelector.SelectedPage = resultPage;
                resultPage.LoadTable(QueryFile);
                var tabbed = QueryFile.LastResult.DataTable.ToTabbedData();
                System.Windows.Clipboard.SetText(tabbed);
            }
            return true;
        }

        protected bool OnSendTableCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Enabled only after a query has produced a result.
                cc.IsEnabled = (QueryFile.LastResult == null) ? false : true;
                return true;
            }
            // The temporary CSV file is named after the current document, or "Untitled" when the
            // document has no URL yet.
            var name = "Untitled";
            if (this.CurrentUrl != null)
                name = this.CurrentUrl.NameWithoutExtension;
            var temp = BELRIDOR.FoundationLibrary.FileSystem.Default.GenerateTemporary(name, "csv");
            BELRIDOR.FoundationLibrary.FileSystem.Default.WriteUrl(QueryFile.LastResult.ToCSV(), temp);
            UM.TrySendFile(null, temp);
            return true;
        }

        /// <summary>
        /// Execute Query and Login are matched by command type and SendTable by item name; anything
        /// else goes to the base editor.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
        {
            if (cc.Command is ExecuteQueryCommand)
                return OnExecuteQueryCommand(cc);
            if (cc.IsItemCommand("SendTable"))
                return OnSendTableCommand(cc);
            if (cc.Command is LoginCommand)
                return OnLoginCommand(cc);
            return base.OnCommand(cc);
        }

        protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
        {
            // Offers the query extension for the current brand; any other brand gets the analytics
            // query extension.
            if (Branding.Name == Brand.RalrarexStatistics)
                dlg.AddExtensionList(FileExtensions.RalrarexStatisticsQuery.Type, FileExtensions.RalrarexStatisticsQuery.DefaultExtension);
            else if (Branding.Name == Brand.RalrarexGAStudio)
                dlg.AddExtensionList(FileExtensions.RalrarexGAStudioQuery.Type, FileExtensions.RalrarexGAStudioQuery.DefaultExtension);
            else if (Branding.Name == Brand.RalrarexHelpStats)
                dlg.AddExtensionList(FileExtensions.RalrarexHelpStatsQuery.Type, FileExtensions.RalrarexHelpStatsQuery.DefaultExtension);
            else
                dlg.AddExtensionList(FileExtensions.RalrarexAnalyticsQuery.Type, FileExtensions.RalrarexAnalyticsQuery.DefaultExtension);

            dlg.AddAll();
        }

        /// <summary>
        /// Ignores the URL and always creates a WebQueryFile, which the QueryFile property relies
        /// on when it casts XmlFile.
        /// </summary>
        protected override XmlFile CreateXmlFile(IUrl url)
        {
            var p = new WebQueryFile();
            return p;
        }

        protected override void OnAfterOpened()
        {
            base.OnAfterOpened();
            if (AnalyticsEditor.DisableAutoLogin)
            {
                ExecContext.SetStatus("Auto-login is disabled.");
                return;
            }
            // Auto-login is tried only when the file names a user and the shared store has a
            // non-empty value under "Misc/Account/" plus that name's hash code.
            if (!QueryFile.UserName.IsNull())
            {
                var x = QueryFile.UserName;
                var s = PersistentSettings.SharedUserStore.GetString("Misc/Account/" + x.GetHashCode().ToString(), "");
                if (!s.IsNull())
                {
                    Login(true);
                }
            }
        }

        public WebQueryFile QueryFile
        {
            get
            {
                return (WebQueryFile)this.XmlFile;
            }
        }

        public QueryEditor()
        {
            HeaderTitle = "Query Editor";
            TitleHideExtension = true;
            EnableToolBar = true;
            EnablePageSelector = true;
            // Caching is turned off on the feed that every query and login in this editor uses.
            DataFeed = new DataFeed();
            DataFeed.EnableCache = false;
            InitialSaveToFolder = WebBaseFile.DefaultFolder;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar item)
        {
            new ExecuteQueryCommand().AddTo(item, this);
        }

        protected override void InitializeToolBarBottom(CustomToolBar item)
        {
            base.InitializeToolBarBottom(item);
        }

        protected override void InitializePaneDock1(PaneDock dock)
        {
            base.InitializePaneDock1(dock);
        }

        protected override void InitializePageSelector(PageSelector selector)
        {
            // The basic page is added first and the result page second; the execute and login
            // handlers look them up by type.
            var p1 = new QueryBasicDialogPage(this);
            selector.AddPage(p1);
            var p2 = new QueryResultDialogPage(this);
            selector.AddPage(p2);
            selector.SelectorStyle = PageSelectorStyle.List;
        }
    }
}
