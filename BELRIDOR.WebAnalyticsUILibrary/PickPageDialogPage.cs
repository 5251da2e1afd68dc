/*
 * Lets the user pick pages and page categories from a data feed, shown as up to four checkable
 * tables: categories, top pages, landing pages and exit pages. On load the tables are filled from
 * the analytics file's saved pages and categories, or, when the auto-reload box is checked, a
 * background download is started instead. StartBackgroundThread copies the option controls into
 * DataFeed and runs the download on a worker thread; OnBackgroundThreadFinished then refills each
 * table from the feed and reselects the pages and categories the analytics file already holds.
 * Configure rebuilds the table area so it holds only the tables whose download box is checked, and
 * OnCommand routes the Reload, ClearAll and SelectFilters commands.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
  {
  public class PickPageDialogPage 
  : DialogPage<PickPagePageContent>
    {
    /// <summary>
    /// Both properties must be set before loading: LoadFromBackend reads AnalyticsFile, and every
    /// reload reads and writes DataFeed.
    /// </summary>
    public DataFeed                DataFeed                       { get; set; }
    public WebAnalyticsFile        AnalyticsFile                  { get; set; }
    /// <summary>
    /// The four tables are null until InitializeComponent1 creates them.
    /// </summary>
    public UIPageExtendedDataGridView   TopTable                  { get; set; }
    public UIPageExtendedDataGridView   LandingTable              { get; set; }
    public UIPageExtendedDataGridView   ExitTable                 { get; set; }
    public UIPageCategoryExtendedDataGridView    CategoryTable    { get; set; }

    public PickPageDialogPage()
      {
      Title               = "Select Page(s) and Categories of interest";  
      DialogTitle         = Title;
      StartupSize         = new Size(900, 560);
      EnableScrollViewer  = false;
      ConsoleStatusBar    = Content._mStatusBar;

      InitializeComponent();
      }
             
    protected
    override
    void
    InitializeComponent1()
      {
      base.InitializeComponent1();

      Content.registry_MinVisits                  .ItemsSource  =   new MinVisitsUIValueCollection();
      // A throwaway DataFeed is built only to read its default property values, so the registry
      // defaults follow DataFeed's initial values, not the values in the current DataFeed.
      Content.registry_MinVisits                  .SetDefaultValue(new DataFeed().MinViewCount);

      Content.registry_MaxDepth                   .ItemsSource  =   new MaxDepthUIValueCollection();
      Content.registry_MaxDepth                   .SetDefaultValue(new DataFeed().MaxDepth);
 
      Content.registry_DownloadCategories         .SetDefaultValue(new DataFeed().DownloadCategories);
      Content.registry_DownloadTopPages           .SetDefaultValue(new DataFeed().DownloadTopPages);
      Content.registry_DownloadLandingPages       .SetDefaultValue(new DataFeed().DownloadLandingPages);
      Content.registry_DownloadExitPages          .SetDefaultValue(new DataFeed().DownloadExitPages);

      CategoryTable   = new UIPageCategoryExtendedDataGridView(  "Categories"  );
      CategoryTable.NoteText             = "found no categories in the data feed"  .Paren();
      LoadToolTip(CategoryTable, "SelectPages_Table_Categories");

      TopTable        = new UIPageExtendedDataGridView("Pages");
      TopTable.NoteText                  = "found no pages in the data feed"       .Paren();
      LoadToolTip(TopTable, "SelectPages_Table_TopPages");

      LandingTable    = new UIPageExtendedDataGridView("Landing Pages");
      LandingTable.NoteText              = "found no pages in the data feed"       .Paren();
      LoadToolTip(LandingTable, "SelectPages_Table_LandingPages");
      
      ExitTable       = new UIPageExtendedDataGridView("Exit Pages");
      ExitTable.NoteText                 = "found no pages in the data feed"       .Paren();
      LoadToolTip(ExitTable, "SelectPages_Table_ExitPages");
      }

    public 
    StringList 
    GetSelectedPages()
      {
      // Only tables whose download box is checked contribute pages; the category table never adds
      // anything to this list.
      StringList p  = new StringList();
      if (Content.registry_DownloadTopPages       .IsChecked.IsTrue()) p.AddUnique(TopTable            .GetSelected());
      if (Content.registry_DownloadLandingPages   .IsChecked.IsTrue()) p.AddUnique(LandingTable        .GetSelected());
      if (Content.registry_DownloadExitPages      .IsChecked.IsTrue()) p.AddUnique(ExitTable           .GetSelected());

      return p;
      }

    public override 
    void 
    LoadFromBackend()
      {
      base.LoadFromBackend();

      Content._mIncludeROP.IsChecked  =   AnalyticsFile.IncludeROP;
      Content._mFilters.SetControlValue(  AnalyticsFile.UIPrettyPageFilters  );

      // With auto reload on, a fresh download runs and the saved lists are not shown; the tables
      // are refilled when the thread finishes.
      if (Content.registry_false_AutoReloadData.IsChecked.IsTrue())
        {
        StartBackgroundThread();
        }
      else
        {
        // Select is lazy, so the UIPage wrappers are built when the grid enumerates them. All
        // three page tables use the same saved page list both for their rows and for their
        // selection.
        TopTable.Table  .ItemsSource  =   AnalyticsFile.Pages.Select(p=>new UIPage(p));
        TopTable.SetSelected(AnalyticsFile.Pages);

        LandingTable.Table  .ItemsSource  = AnalyticsFile.Pages.Select(p=>new UIPage(p));
        LandingTable.SetSelected(AnalyticsFile.Pages);

        ExitTable.Table  .ItemsSource  = AnalyticsFile.Pages.Select(p=>new UIPage(p));
        ExitTable.SetSelected(AnalyticsFile.Pages);

        CategoryTable.Table  .ItemsSource  = AnalyticsFile.PageCategories.Select(p=>new UIPageCategory(p));
        CategoryTable.SetSelected(AnalyticsFile.PageCategories);
        }
      }

    protected
    override
    void
    OnInputChanged(object c)
      {
      // The auto-reload box starts a download only when it becomes checked; the early return skips
      // the layout rebuild below, which does not depend on that box.
      base.OnInputChanged(c);

      if (c == Content.registry_false_AutoReloadData)
        {
       if (Content.registry_false_AutoReloadData.IsChecked.IsTrue()) 
          {
          StartBackgroundThread();
          }

        return;
        }

      // Changes to these download options trigger a reload only while auto reload is on; otherwise
      // the new values are picked up at the next Reload.
      if (  c == Content.registry_DownloadCategories
         || c == Content.registry_DownloadTopPages
         || c == Content.registry_DownloadLandingPages
         || c == Content.registry_DownloadExitPages
         || c == Content.registry_MinVisits
         || c == Content.registry_MaxDepth
         || c == Content.registry_CategoryExpression
         )
        {
       if (Content.registry_false_AutoReloadData.IsChecked.IsTrue()) 
          {
          StartBackgroundThread();
          }
        }


      // A null control, or a change to any download box, rebuilds the table layout; minimum
      // visits, maximum depth and the category expression leave the layout as it is.
      if (  c == null
         || c == Content.registry_DownloadCategories
         || c == Content.registry_DownloadTopPages
         || c == Content.registry_DownloadLandingPages
         || c == Content.registry_DownloadExitPages
         )
        {
        Configure();
        }
      }

    protected
    override
    void
    RefreshPane()
      {
      base.RefreshPane();
      // Unlike the option handlers, a refresh always starts a download, whatever the auto-reload
      // box shows.
      StartBackgroundThread();
      }

    private void StartBackgroundThread()
      {
      // All control values are copied into DataFeed on the calling thread before the worker
      // starts, so the delegate below reads no controls.
      DataFeed . MinViewCount       = Content.registry_MinVisits                      .GetControlInt(DataFeed.MinViewCount);
      DataFeed . MaxDepth           = Content.registry_MaxDepth                       .GetControlInt(DataFeed.MaxDepth);

      DataFeed . CategoryExpression = Content.registry_CategoryExpression             .GetControlString();

      DataFeed . DownloadCategories = Content.registry_DownloadCategories             .GetControlBool();
      DataFeed . DownloadTopPages   = Content.registry_DownloadTopPages               .GetControlBool();
      DataFeed . DownloadLandingPages=Content.registry_DownloadLandingPages           .GetControlBool();
      DataFeed . DownloadExitPages  = Content.registry_DownloadExitPages              .GetControlBool();

      StartBackgroundThread(
        delegate ()
          {
          // The feed's current ExecContext is saved and restored in finally, so its previous
          // context returns even if the download throws.
          var exec_context = DataFeed.ExecContext;
          try
            {
            DataFeed.ExecContext              = BackgroundContext;
            DataFeed.ExecContext.PresetStatusBar = this;

            DataFeed.TryDownloadPageData(OverTime.Yearly, AnalyticsFile, false);
            }
          finally
            {
            DataFeed.ExecContext      = exec_context;
            }
          }
        );
      }

    protected override void OnBackgroundThreadFinished()
      {
      base.OnBackgroundThreadFinished();

      // A feed part that is null leaves its table empty instead of showing stale rows. Selection
      // is restored from AnalyticsFile, so saved choices carry over into freshly downloaded rows.
      if (DataFeed.TopPages != null)
        {
        TopTable.Table  .ItemsSource  =   DataFeed.TopPages.DataRows.Select(p=>new UIPage(p));
        TopTable.SetSelected(AnalyticsFile.Pages);
        }
      else
        {
        TopTable.Table  .ItemsSource  = null;
        }

      if (DataFeed.LandingPages != null)
        {
        LandingTable.Table  .ItemsSource  =   DataFeed.LandingPages.DataRows.Select(p=>new UIPage(p));
        LandingTable.SetSelected(AnalyticsFile.Pages);
        }
      else
        {
        LandingTable.Table  .ItemsSource  =  null;
        }
      
      if (DataFeed.ExitPages != null)
        {
        ExitTable.Table  .ItemsSource  =   DataFeed.ExitPages.DataRows.Select(p=>new UIPage(p));
        ExitTable.SetSelected(AnalyticsFile.Pages);
        }
      else
        {
        ExitTable.Table  .ItemsSource  =  null;
        }
      
      if (DataFeed.PageCategories != null)
        {
        // Categories are bound to the feed's list as it is, without the UIPageCategory wrapping
        // used in LoadFromBackend.
        CategoryTable.Table .ItemsSource  =   DataFeed.PageCategories;
        CategoryTable.SetSelected(AnalyticsFile.PageCategories);
        }
      else
        {
        CategoryTable.Table .ItemsSource  =  null;
        }
      }

    public 
    override 
    bool 
    ValidateInput()
      {
      return base.ValidateInput();
      }

    protected
    override
    void
    CheckRefreshStatus()
      {
      // While a worker runs, the busy indicator is visible and the tables are disabled, so
      // selections cannot change mid-reload.
      Content._mBackground  .SetVisible(BackgroundThread != null);
      Content._mTables.IsEnabled = BackgroundThread == null;

      base.CheckRefreshStatus();
      }

    protected
    void
    Configure()
      {
      // Tables left out are only removed from the grid; they keep their rows and selection. Each
      // included table is followed by a splitter, so the last column also gets one.
      Content._mTables.Children.Clear();
      Content._mTables.ColumnDefinitions.Clear();
      Content._mTables.RowDefinitions.Clear();

      if (Content.registry_DownloadCategories       .IsChecked.IsTrue()) 
        {
        Content._mTables    .AddColumn(CategoryTable);
        Content._mTables    .AddHSplitter();
        }

      if (Content.registry_DownloadTopPages         .IsChecked.IsTrue()) 
        {
        Content._mTables    .AddColumn(TopTable);
        Content._mTables    .AddHSplitter();
        }

      if (Content.registry_DownloadLandingPages     .IsChecked.IsTrue()) 
        {
        Content._mTables    .AddColumn(LandingTable);
        Content._mTables    .AddHSplitter();
        }

      if (Content.registry_DownloadExitPages        .IsChecked.IsTrue()) 
        {
        Content._mTables    .AddColumn(ExitTable);
        Content._mTables    .AddHSplitter();
        }
      }
      
      
    protected 
    bool
    OnClearAllCommand(CommandContext cc)
      {
      // The update pass only computes the enabled state: ClearAll is enabled when no download is
      // running and at least one table yields a selected, non-null path.
      if (cc.InUpdate)
        {
        cc.IsEnabled    = BackgroundThread == null
                          && (   TopTable         .GetSelected().FirstOrDefault()   != null
                             ||  LandingTable     .GetSelected().FirstOrDefault()   != null
                             ||  ExitTable        .GetSelected().FirstOrDefault()   != null
                             ||  CategoryTable     .GetSelected().FirstOrDefault()   != null
                             );

        return true;
        }

      // Passing null clears the selection in every table, including tables hidden by Configure.
      TopTable         .SetSelected(null);
      LandingTable     .SetSelected(null);
      ExitTable        .SetSelected(null);
      CategoryTable     .SetSelected(null);
      return true;
      }

    protected 
    bool
    OnSelectFiltersCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.IsEnabled    = true;
        return true;
        }

      var d = new GenericDialog<SelectPageFiltersDialogPage>();
      d.InitializeComponent();
      // The filter dialog edits AnalyticsFile through a PropertyBag; the filter summary is redrawn
      // after Run returns, so it picks up any change made there.
      d.Page.PropertyBag = new PropertyBag(AnalyticsFile);
      d.Run(this);

      Content._mFilters.SetControlValue(  AnalyticsFile.UIPrettyPageFilters  );
      return true;
      }

    protected 
    bool
    OnReloadCommand(CommandContext cc)
      {
      if (cc.InUpdate)
        {
        cc.IsEnabled    = true;
        return true;
        }

      // Reload is always enabled and starts a download even when auto reload is off.
      this.RefreshPane();
      return true;
      }

    public 
    override 
    bool 
    OnCommand(CommandContext cc)
      {
      if (cc.IsItemCommand("Reload"))
        {
        return OnReloadCommand(cc);
        }

      if (cc.IsItemCommand("ClearAll"))
        {
        return OnClearAllCommand(cc);
        }

      if (cc.IsItemCommand("SelectFilters"))
        {
        return OnSelectFiltersCommand(cc);
        }

      // Commands not matched here fall through to the base page.
      return base.OnCommand(cc);
      }
    }
  }
