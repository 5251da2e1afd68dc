/*
 * Runs a dialog where the user picks traffic sources and geographic levels (continents, countries,
 * regions, cities) for an analytics file. The five tables are built once in InitializeComponent1.
 * On load they are filled from the file's saved selections, or a background download starts when
 * auto-reload is checked. The download swaps the data feed's execution context and then restores
 * it. When it finishes, each table is rebound to the downloaded rows and the file's items are
 * selected again. Checkbox changes rebuild the visible columns and may download again, and the
 * tables stay disabled while a download runs.
 */
using System.Linq;
using System.Windows.Controls;
using System.Xml.XPath;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.ChartLibrary;
using System.Windows;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  public class PickGeosAndSourcesDialogPage : DialogPage < PickGeosAndSourcesPageContent > {
    
    /// <summary>
    /// During the update pass, ClearAll is enabled only when no download is running and at least
    /// one geo table has a selection. When it runs, it clears the selection in all five tables, the
    /// source table included.
    /// </summary>
    protected bool OnClearAllCommand(CommandContext cc) {
      if(cc.InUpdate) { 
        cc.IsEnabled = BackgroundThread == null &&
             (ContinentTable.GetSelected().FirstOrDefault() != null
          || CountryTable.GetSelected().FirstOrDefault() != null
          || RegionTable.GetSelected().FirstOrDefault() != null
          || CityTable.GetSelected().FirstOrDefault() != null);
        return true;
      } 
      ContinentTable.SetSelected(null);
      CountryTable.SetSelected(null);
      RegionTable.SetSelected(null);
      CityTable.SetSelected(null);
      MediumTable.SetSelected(null);
      return true;
    }  

    /// <summary>
    /// Reload is always enabled. Running it goes through RefreshPane, which starts a new download.
    /// </summary>
    protected bool OnReloadCommand(CommandContext cc) {
      if(cc.InUpdate) { cc.IsEnabled = true; return true; } 
      RefreshPane();
      return true;
    }  

    /// <summary>
    /// Both must be set before the page loads, because loading, LoadSelected and the download read
    /// them without null checks.
    /// </summary>
    public DataFeed DataFeed { get; set; }
    public WebAnalyticsFile AnalyticsFile { get; set; }

    /// <summary>
    /// Created in InitializeComponent1. They appear on screen only once Configure adds them to the
    /// grid.
    /// </summary>
    public UIMediumExtendedDataGridView MediumTable { get; set; }
    public UIRegionExtendedDataGridView ContinentTable { get; set; }
    public UIRegionExtendedDataGridView CountryTable { get; set; }
    public UIRegionExtendedDataGridView RegionTable { get; set; }
    public UIRegionExtendedDataGridView CityTable { get; set; }
    
    public PickGeosAndSourcesDialogPage() : base() {
      Title = "Select Source(s) and Geo(s)";
      DialogTitle = Title;
      StartupSize = new System.Windows.Size(900, 560);
      EnableScrollViewer = false;
      ConsoleStatusBar = Content._mStatusBar;
      InitializeComponent();
    }
    
    protected override void InitializeComponent1() {
      base.InitializeComponent1();
      
      // Defaults: sources, continents and countries are downloaded, while regions and cities are
      // not.
      Content.registry_DownloadSources.SetDefaultValue(true);
      Content.registry_DownloadContinents.SetDefaultValue(true);
      Content.registry_DownloadCountries.SetDefaultValue(true);
      Content.registry_DownloadRegions.SetDefaultValue(false);
      Content.registry_DownloadCities.SetDefaultValue(false);

      Content.registry_MinVisits.ItemsSource = new MinVisitsUIValueCollection();
      // The minimum-visits default is read from a freshly constructed DataFeed, so it follows that
      // class's initial MinVisits value.
      Content.registry_MinVisits.SetDefaultValue(new DataFeed().MinVisits);
      
      MediumTable = new UIMediumExtendedDataGridView(); 
      MediumTable.NoteText = "found no source types in the data feed".Paren();
      LoadToolTip(MediumTable, "SelectGeos_Table_Media");

      ContinentTable = new UIRegionExtendedDataGridView("Continent"); 
      ContinentTable.NoteText = "found continents in the datafeed".Paren();
      LoadToolTip(ContinentTable, "SelectGeos_Table_Continents");
      
      CountryTable = new UIRegionExtendedDataGridView("Country"); 
      CountryTable.NoteText = "found no countries in the datafeed".Paren();
      LoadToolTip(CountryTable, "SelectGeos_Table_Countries");
      
      
      RegionTable = new UIRegionExtendedDataGridView("Region"); 
      RegionTable.NoteText = "found no regions (states) in the datafeed".Paren();
      LoadToolTip(RegionTable, "SelectGeos_Table_Regions");

      CityTable = new UIRegionExtendedDataGridView("City"); 
      CityTable.NoteText = "found no cities in the datafeed".Paren();
      LoadToolTip(CityTable, "SelectGeos_Table_Cities");
    }

    public override void LoadFromBackend() {
      base.LoadFromBackend();
        Content._mIncludeROW.IsChecked = AnalyticsFile.IncludeROW;
        Content._mIncludeROS.IsChecked = AnalyticsFile.IncludeROS;

        // With auto-reload on, the tables are filled when the download finishes. Otherwise they
        // show only what the file already has selected.
        if (Content.registry_false_AutoReloadData.IsChecked.IsTrue())  {
          StartBackgroundThread();
        } else {
          LoadSelected();
        }
    }

    private void StartBackgroundThread() {
      // All UI values are read here on the calling thread and captured in locals, so the worker
      // delegate reads no controls. GetControlInt falls back to the current MinVisits.
      DataFeed.MinVisits = Content.registry_MinVisits.GetControlInt(DataFeed.MinVisits);

      var downloadSources    = Content.registry_DownloadSources.IsChecked.IsTrue();

      var downloadContinents = Content.registry_DownloadContinents.IsChecked.IsTrue();
      var downloadCountries  = Content.registry_DownloadCountries.IsChecked.IsTrue();
      var downloadRegions    = Content.registry_DownloadRegions.IsChecked.IsTrue();
      var downloadCities     = Content.registry_DownloadCities.IsChecked.IsTrue();

      base.StartBackgroundThread(delegate {
        // The feed's current context is saved so the finally block restores it even when a
        // download throws.
        var context = DataFeed.ExecContext;

        try {
          DataFeed.ExecContext = BackgroundContext;
          // Status updates from the download are routed to this page.
          DataFeed.ExecContext.PresetStatusBar = this;

          // Geo data is requested only if at least one level is checked. For example, with only
          // countries checked, a single call fetches countries alone.
          if (downloadContinents || downloadCountries || downloadRegions || downloadCities) {
            DataFeed.TryDownloadGeoData(OverTime.Month, AnalyticsFile, 
              false, downloadContinents, downloadCountries, downloadRegions,
              downloadCities);
          }

          if (downloadSources) {
            DataFeed.TryDownloadMediumData(OverTime.Month, AnalyticsFile, false);
          }
        } finally {
          DataFeed.ExecContext = context;
        }
      });
    }

    /// <summary>
    /// Auto-reload and min-visits changes download again only while auto-reload is checked. A
    /// download checkbox change always starts a download and rebuilds the columns. With a null
    /// control, the columns are rebuilt without a download.
    /// </summary>
    protected override void OnInputChanged(object c) {
      base.OnInputChanged(c);

      var autoReload = Content.registry_false_AutoReloadData.IsChecked.IsTrue();

      if (c == Content.registry_false_AutoReloadData) {
        if (autoReload) StartBackgroundThread();
      }

      else if (c == Content.registry_MinVisits) {
        if (autoReload) StartBackgroundThread();
      } 

      else if (
        c == null
        || c == Content.registry_DownloadSources
        || c == Content.registry_DownloadContinents
        || c == Content.registry_DownloadCountries
        || c == Content.registry_DownloadRegions
        || c == Content.registry_DownloadCities) {
        if (c != null) StartBackgroundThread();
        Configure();
      }
    }
    
    /// <summary>
    /// A refresh always downloads again, whatever the auto-reload setting.
    /// </summary>
    protected override void RefreshPane() {
      base.RefreshPane();
      StartBackgroundThread();
    }
    
    /// <summary>
    /// First shows the file's saved items. Then each table whose feed data is non-null is rebound
    /// to the downloaded rows and the file's items are reselected; a table whose feed data is null
    /// keeps the saved-item list.
    /// </summary>
    protected override void OnBackgroundThreadFinished() {
      base.OnBackgroundThreadFinished();


      LoadSelected();

      if (DataFeed.Media != null) {
        MediumTable.Table.ItemsSource =
          (from p in DataFeed.Media.DataRows select new UIMedium(p));
        MediumTable.SetSelected(AnalyticsFile.Media);
      }

      if (DataFeed.Continents != null) {
        ContinentTable.Table.ItemsSource =
          (from p in DataFeed.Continents.DataRows select new UIRegion(p));
        ContinentTable.SetSelected(AnalyticsFile.Continents);
      }
      
      if (DataFeed.Countries != null) {
        CountryTable.Table.ItemsSource =
          (from p in DataFeed.Countries.DataRows select new UIRegion(p));
        CountryTable.SetSelected(AnalyticsFile.Countries);
      }
      
      if (DataFeed.Regions != null) {
        RegionTable.Table.ItemsSource =
          (from p in DataFeed.Regions.DataRows select new UIRegion(p));
        RegionTable.SetSelected(AnalyticsFile.Regions);
      }
      
      if (DataFeed.Regions != null) {
        RegionTable.Table.ItemsSource =
          (from p in DataFeed.Regions.DataRows select new UIRegion(p));
        RegionTable.SetSelected(AnalyticsFile.Regions);
      }
      
      if (DataFeed.Cities != null) {
        CityTable.Table.ItemsSource =
          (from p in DataFeed.Cities.DataRows select new UIRegion(p));
        CityTable.SetSelected(AnalyticsFile.Cities);
      }
    }

    /// <summary>
    /// Binds each table to the analytics file's own saved items rather than to feed rows, and
    /// selects them. These UIRegion items are given their level and the owning file, unlike the
    /// downloaded rows.
    /// </summary>
    private void LoadSelected() {
      
      var topObject = AnalyticsFile;
      
      MediumTable.Table.ItemsSource =
        (from p in topObject.Media select new UIMedium(p));
      MediumTable.SetSelected(AnalyticsFile.Media);
      
      ContinentTable.Table.ItemsSource =
        (from p in topObject.Continents select new UIRegion(UIRegion.RegionType.Continent, p, topObject));
      ContinentTable.SetSelected(AnalyticsFile.Continents);
      
      CountryTable.Table.ItemsSource =
        (from p in topObject.Countries select new UIRegion(UIRegion.RegionType.Country, p, topObject));
      CountryTable.SetSelected(AnalyticsFile.Countries);
      
      RegionTable.Table.ItemsSource =
        (from p in topObject.Regions select new UIRegion(UIRegion.RegionType.Region, p, topObject));
      RegionTable.SetSelected(AnalyticsFile.Regions);
      
      CityTable.Table.ItemsSource =
        (from p in topObject.Cities select new UIRegion(UIRegion.RegionType.City, p, topObject));
      CityTable.SetSelected(AnalyticsFile.Cities);
    }

    public override bool ValidateInput() {
      return base.ValidateInput();
    }

    protected override void CheckRefreshStatus() {
      // While a download runs, the background indicator is shown and the tables are locked so
      // selections cannot change mid-load.
      Content._mBackground.SetVisible(BackgroundThread != null);
      Content._mTables.IsEnabled = BackgroundThread == null;

      base.CheckRefreshStatus();
    }

    /// <summary>
    /// Rebuilds the grid from scratch by clearing its children and definitions. It then adds a
    /// column and a splitter for each checked level, in the order sources, continents, countries,
    /// regions, cities. With nothing checked, the grid stays empty.
    /// </summary>
    protected void Configure() {
      Content._mTables.Children.Clear();
      Content._mTables.ColumnDefinitions.Clear();
      Content._mTables.RowDefinitions.Clear();
      
      if (Content.registry_DownloadSources.IsChecked.IsTrue()) {
        Content._mTables.AddColumn(MediumTable);
        Content._mTables.AddHSplitter();
      }

      if (Content.registry_DownloadContinents.IsChecked.IsTrue()) {
        Content._mTables.AddColumn(ContinentTable);
        Content._mTables.AddHSplitter();
      }

      if (Content.registry_DownloadCountries.IsChecked.IsTrue()) {
        Content._mTables.AddColumn(CountryTable);
        Content._mTables.AddHSplitter();
      }
      
      if (Content.registry_DownloadRegions.IsChecked.IsTrue()) {
        Content._mTables.AddColumn(RegionTable);
        Content._mTables.AddHSplitter();
      }
      
      if (Content.registry_DownloadCities.IsChecked.IsTrue()) {
        Content._mTables.AddColumn(CityTable);
        Content._mTables.AddHSplitter();
      }
    }

    /// <summary>
    /// Routes Reload and ClearAll to their handlers and passes any other command to the base page.
    /// </summary>
    public override bool OnCommand(CommandContext cc) {
      if(cc.IsItemCommand("Reload")) { return OnReloadCommand(cc);  } else
      if(cc.IsItemCommand("ClearAll")) { return OnClearAllCommand(cc);  } else
      return base.OnCommand(cc);
    }

  }
}
