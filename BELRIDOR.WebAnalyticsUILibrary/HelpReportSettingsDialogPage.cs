/*
 * Runs the setup page of an analytics report dialog. It fills the page's pickers, reacts to each
 * input change by enabling, disabling, showing or hiding controls, saves settings and starts
 * background downloads, and draws a small table of lifetime statistics when a download ends. The
 * base page calls the overrides here: InitializeComponent1 sets the item sources,
 * InitialLoadFromBag binds the feed lists, OnInputChanged and CheckRefreshStatus react to edits,
 * and OnBackgroundThreadFinished redraws the statistics. Selections of regions, pages and dates
 * reach Caller through operations started with Caller.BeginOperation, whose do and undo handlers
 * reload bindings so the page follows undo. Caller.AnalyticsFile is shared with the background
 * threads, and LoadBasicStats reads it only while holding its DownloadLock.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Windows.Controls;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  /// <summary>
  /// Setup page whose Content holds the controls and whose Caller, an AnalyticsEditor, owns the
  /// data feed, the analytics file and the undoable operations.
  /// </summary>
  public class HelpReportSettingsDialogPage: DialogPageWithCaller<HelpReportSettingsPageContent, AnalyticsEditor>
  {
    public HelpReportSettingsDialogPage(AnalyticsEditor ed) : base(ed)
    {
      // The title and the two flags are set before InitializeComponent runs.
      Title = "Setup";
      EnableOperations = true;
      EnableAutoUpdateDependentControls = true;
      InitializeComponent();
    }

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
      // Each picker gets its own new value collection, so no two pickers share a list instance.
      Content.sync_XmlFile_ReportType.ItemsSource = new ReportTypeUIValueCollection();
      Content.sync_XmlFile_DateRange.ItemsSource = new DateRangeForAppStatsUIValueCollection();
      Content.sync_XmlFile_Granularity.ItemsSource = new TimeTypeUIValueCollection();
      Content.sync_XmlFile_Provider.ItemsSource = new ProviderForAppStatsUIValueCollection();
      Content.sync_XmlFile_SplitDateRange.ItemsSource = new DateRangeUIValueCollection(false, true);
      Content.sync_XmlFile_SplitMethod.ItemsSource = new SplitMethodForAppStatsUIValueCollection();

      // A hard-coded provider disables its picker and forces its value. OnInputChanged never
      // re-enables this control, so it stays locked.
      if (WebBaseFile.HardCodedProvider != null)
      {
        Content.sync_XmlFile_Provider.IsEnabled = false;
        Content.sync_XmlFile_Provider.SetControlValue(WebBaseFile.HardCodedProvider);
      }

      // A hard-coded user name locks this field the same way. OnInputChanged keeps it disabled
      // because it tests HardCodedUserName == null again.
      if (WebBaseFile.HardCodedUserName != null)
      {
        Content.sync_XmlFile_UserName.IsEnabled = false;
        Content.sync_XmlFile_UserName.SetControlValue(WebBaseFile.HardCodedUserName);
      }

    }

    protected override void InitialLoadFromBag()
    {
      base.InitialLoadFromBag();
      // Both feed lists come from the same user entries, but only the split list gets a not-set
      // entry in front, so the split feed can be left empty.
      Content.sync_SelectedFeed.ItemsSource = Caller.DataFeed.UserEntries;
      Content.sync_SelectedSplitFeed.ItemsSource = UIValue.PrependNotSetEntry(Caller.DataFeed.UserEntries);
      // The test uses WebBaseFile.HardCodedFeed, while the value shown comes from
      // Caller.HardCodedSelectedFeed.
      if (WebBaseFile.HardCodedFeed != null)
      {
        Content.sync_SelectedFeed.IsEnabled = false;
        Content.sync_SelectedFeed.SetControlValue(Caller.HardCodedSelectedFeed);
      }
      // Draws whatever statistics the file already holds, before any download has run.
      LoadBasicStats();
    }

    /// <summary>
    /// A visible split warning blocks acceptance: its text is passed to UM and reported, and the
    /// base checks are skipped. OnInputChanged shows this warning when splitting on time leaves no
    /// computed split span.
    /// </summary>
    public override bool ValidateInput()
    {
      if (Content._mSplitWarning.IsVisible)
      {
        UM.Format(Content._mSplitWarning.Text);
        UM.ReportException();
        return false;
      }

      return base.ValidateInput();
    }

    protected override void CheckRefreshStatus()
    {
      base.CheckRefreshStatus();

      // Rows 2 to 4 are enabled only after a login token exists. Archive and demo providers set a
      // fixed token in OnInputChanged, so these rows become enabled for them too.
      Content._mRow2.IsEnabled = (Caller.DataFeed.LoginToken != null);
      Content._mRow3.IsEnabled = (Caller.DataFeed.LoginToken != null);
      Content._mRow4.IsEnabled = (Caller.DataFeed.LoginToken != null);

      // A selection download starts only when no background thread is running, a feed is selected
      // and the provider is not a demo sheet. This keeps the method from starting a second
      // download while one is still in progress.
      if (
            (BackgroundThread == null)
         && !ReferenceEquals(Caller.SelectedFeed, null)
         && !Extensions_Provider.IsDemoSheet(Caller.AnalyticsFile.Provider)
         )
      {
        // Check the regions
        if (
              (Caller.AnalyticsFile.CurrentSelectionHash != Caller.AnalyticsFile.StoredSelectionHash)
          ||  (Caller.AnalyticsFile.CurrentBasicHash != Caller.AnalyticsFile.StoredBasicHash)
           )
        {
          // Reset the cache if needed
          if (Caller.AnalyticsFile.StoredBasicHash != Caller.AnalyticsFile.CurrentBasicHash)
            Content._mBasicStatsContainer.Children.Clear();

          // The selection counters are reset and pushed to the controls through ReloadFromBag
          // before the download starts, so old selection figures are not shown while new ones
          // load.
          Caller.AnalyticsFile.SelectionVisits = 0;
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
          ReloadFromBag();
          StartBackgroundThread(() =>
          {
            Caller.DataFeed.TryDownloadSelectionStats(Caller.AnalyticsFile);
          });
        }
      }
    }

    /// <summary>
    /// c is the control that changed, or null. A null c counts as a feed change further down and
    /// skips saving settings.
    /// </summary>
    protected override void OnInputChanged(object c)
    {
      var dr = Content.sync_XmlFile_DateRange.GetControlEnum<DateRange>();
      var provider = Content.sync_XmlFile_Provider.GetControlEnum<Provider>();
      if (ReferenceEquals(c, Content.sync_XmlFile_Provider))
      {
        // Archive and demo-sheet providers get fixed tokens and lose their time-slot count. For
        // any other provider, the login command runs again only if a token already exists; without
        // a token nothing happens here.
        if (provider == Provider.Archive)
        {
          Caller.DataFeed.LoginToken = "archive";
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
        }
        else if (provider.IsDemoSheet())
        {
          Caller.DataFeed.LoginToken = "demo";
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
        }
        else if (Caller.DataFeed.LoginToken != null)
        {
          new LoginCommand().ExecuteOn(this);
        }
      }

      // A new feed or provider makes the geographic selection out of date. Continents, countries,
      // regions and cities are cleared together in one undoable step, and both do and undo reload
      // the UIRegions binding so the list stays in step.
      if ((c == Content.sync_SelectedFeed) || (c == Content.sync_XmlFile_Provider))
      {
        var cf = Caller.BeginOperation("Reset regions");
        cf.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", (object)null);
        cf.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries",  (object)null);
        cf.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions",    (object)null);
        cf.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities",     (object)null);
        cf.UndoAction += (object by, EventArgs e) =>
          {
            PropertyBag.ReloadBindings("XmlFile/UIRegions");
          };
        cf.DoAction += (object cc, EventArgs e) =>
          {
            PropertyBag.ReloadBindings("XmlFile/UIRegions");
          };
        cf.Run();
      }

      // Start date is editable for CustomRange and PreviousRange, end date only for CustomRange.
      // For example, PreviousRange enables the start date but leaves the end date locked.
      Content.sync_XmlFile_StartDate.IsEnabled = (dr == DateRange.CustomRange) || (dr == DateRange.PreviousRange);
      Content.sync_XmlFile_EndDate.IsEnabled = (dr == DateRange.CustomRange);
      // Demo providers lock the user name and both feed pickers. Hard-coded values also keep their
      // own control locked.
      Content.sync_XmlFile_UserName.IsEnabled = (!provider.IsDemo() && WebBaseFile.HardCodedUserName == null);
      Content.sync_SelectedFeed.IsEnabled = (!provider.IsDemo() && WebBaseFile.HardCodedFeed == null);
      Content.sync_SelectedSplitFeed.IsEnabled = (!provider.IsDemo());
      
      // Calculate something for the splitting
      var sm = Content.sync_XmlFile_SplitMethod.GetControlEnum<SplitMethod>();
      var sdr = Content.sync_XmlFile_SplitDateRange.GetControlEnum<DateRange>();
      // The split date range follows the same rule as the main range: start for CustomRange or
      // PreviousRange, end only for CustomRange.
      Content.sync_XmlFile_SplitStartDate.IsEnabled = (sdr == DateRange.CustomRange) || (sdr == DateRange.PreviousRange);
      Content.sync_XmlFile_SplitEndDate.IsEnabled = (sdr == DateRange.CustomRange);
      var ds = Caller.AnalyticsFile.PrimaryComputedDateSpan;

      // Only the block that belongs to the chosen split method is shown. Any other method hides
      // both blocks.
      Content._mSplitDateBlock.SetVisible(sm == SplitMethod.SplitOnTime);
      Content._mSplitFeedBlock.SetVisible(sm == SplitMethod.SplitOnFeed);
      Content._mSplitDateBlock.IsEnabled = sm == SplitMethod.SplitOnTime;
      // This warning is what ValidateInput checks before accepting the page.
      Content._mSplitWarning.SetVisible(
          (sm == SplitMethod.SplitOnTime) &&
          (Caller.AnalyticsFile.ComputedSplitSpan == null)
        );

      Content._mSplitWarning2.SetVisible(ds.IsInvalid);

      // Settings are saved only for controls that carry a sync path. c must be a FrameworkElement
      // here, because it is cast before the test.
      if ((c != null) && (((FrameworkElement)c).GetSyncPath() != null))
        Caller.PersistSettings();

      if ((c==null) || (c == Content.sync_SelectedFeed))
      {
        // The old statistics text is blanked before the new feed's first entry is fetched.
        Content._mBasicStats.Inlines.SetFormat("", (IUrl)null);
        if (!ReferenceEquals(Caller.SelectedFeed, null))
        {
          // An existing Feed value is kept. Only an empty one is filled from the selected feed's
          // WebPropertyId.
          if (Caller.AnalyticsFile.Feed == null)
            Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

          StartBackgroundThread(() =>
          {
            Caller.DataFeed.TryDownloadFirstEntry(Caller.AnalyticsFile);
          });
        }
      }

      // Archive and demo-sheet providers have no downloaded lifetime figures, so the table is
      // cleared on every change while one of them is selected.
      if ((provider == Provider.Archive) || (provider.IsDemoSheet()))
      {
        Content._mBasicStatsContainer.Children.Clear();
      }

      base.OnInputChanged(c);
    }

    /// <summary>
    /// Each finished background download, whether for the first entry or for selection statistics,
    /// redraws the table from the updated file.
    /// </summary>
    protected override void OnBackgroundThreadFinished()
    {
      base.OnBackgroundThreadFinished();
      LoadBasicStats();
    }  

    /// <summary>
    /// Rebuilds the statistics as four columns side by side: labels, right-aligned values, a label,
    /// and a right-aligned value. A row is added only when its figure is not null, so the columns
    /// can have different lengths. The lock keeps a running download from changing the file in the
    /// middle of the rebuild.
    /// </summary>
    protected void LoadBasicStats()
    {
      var sa = Caller.AnalyticsFile;
      lock (sa.DownloadLock)
      {
        StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
        Content._mBasicStatsContainer.Children.Clear();
        Content._mBasicStatsContainer.Children.Add(sp);
        var l2Brush = Brushes.Gray;

        // First column
        StackPanel left = new StackPanel() { Margin = new Thickness(0, 0, 8, 0) };
        sp.Children.Add(left);

        if (sa.FirstDate != null)
        {
          var l2 = new TextBlock() { Foreground = l2Brush };
          left.Children.Add(l2);
          string text = "Tracking started";
          l2.Inlines.SetFormat(text, (IUrl)null);
        }

        if (sa.LastDate != null)
        {
          var l3 = new TextBlock() { Foreground = l2Brush };
          left.Children.Add(l3);
          string text = "Last activity".Fmt(sa.LastDate.Value.ToShortDateString());
          l3.Inlines.SetFormat(text, (IUrl)null);
        }

        if (sa.LifetimeUniqueVisits != null)
        {
          var l4 = new TextBlock() { Foreground = l2Brush };
          left.Children.Add(l4);
          string text = "Returning users";
          l4.Inlines.SetFormat(text, (IUrl)null);
        }

        // Second column
        StackPanel mid = new StackPanel() { Margin = new Thickness(0, 0, 8, 0) };
        sp.Children.Add(mid);

        if (sa.FirstDate != null)
        {
          var m2 = new TextBlock() { Foreground = l2Brush, TextAlignment = System.Windows.TextAlignment.Right };
          mid.Children.Add(m2);
          string text = "[b]{0}[/b]".Fmt(sa.FirstDate.Value.ToShortDateString());
          m2.Inlines.SetFormat(text, (IUrl)null);
        }

        if (sa.LastDate != null)
        {
          var m3 = new TextBlock() { Foreground = l2Brush, TextAlignment = System.Windows.TextAlignment.Right };
          mid.Children.Add(m3);
          string text = "[b]{0}[/b]".Fmt(sa.LastDate.Value.ToShortDateString());
          m3.Inlines.SetFormat(text, (IUrl)null);
        }

        // The percentage needs both lifetime counts. It is unique visits divided by visits, scaled
        // by 100 and cut off by the int cast: 300 of 1200 gives 25%, and 0.256 gives 25%, not 26%.
        if (sa.LifetimeUniqueVisits != null && sa.LifetimeVisits != null)
        {
          var m4 = new TextBlock() { Foreground = l2Brush, TextAlignment = System.Windows.TextAlignment.Right };
          mid.Children.Add(m4);
          double m4p = (double)sa.LifetimeUniqueVisits.Value / (double)sa.LifetimeVisits.Value;
          string text = "[b]{0}%[/b]".Fmt((int)(m4p * 100));
          m4.Inlines.SetFormat(text, (IUrl)null);
        }

        // Third column
        StackPanel right = new StackPanel() { Margin = new Thickness(0, 0, 8, 0) };
        sp.Children.Add(right);

        if (sa.LifetimeVisits != null)
        {
          var r2 = new TextBlock() { Foreground = l2Brush };
          right.Children.Add(r2);
          string text = "Total users";
          r2.Inlines.SetFormat(text, (IUrl)null);
        }

        // Fourth column
        StackPanel last = new StackPanel();
        sp.Children.Add(last);

        if (sa.LifetimeVisits != null)
        {
          var firstBrush = Brushes.Gray;
          var v2 = new TextBlock() { Foreground = firstBrush, TextAlignment = System.Windows.TextAlignment.Right };
          last.Children.Add(v2);
          // "0,0" adds group separators in the current culture, so 12345 shows as 12,345 in en-US.
          string text = "[b]{0}[/b]".Fmt(sa.LifetimeVisits.Value.ToString("0,0"));
          v2.Inlines.SetFormat(text, (IUrl)null);
        }
      }
    }

    /// <summary>
    /// Sends the three item commands to their handlers by name. Any other command goes to the base
    /// page.
    /// </summary>
    public override bool OnCommand(CommandContext cc)
    {
      if (cc.IsItemCommand("GreatSelect"))
        return OnGreatSelectCommand(cc);

      if (cc.IsItemCommand("PickRegions"))
        return OnPickRegionsCommand(cc);

      if (cc.IsItemCommand("PickPages"))
        return OnPickPagesCommand(cc);

      return base.OnCommand(cc);
    }

    /// <summary>
    /// Each pick handler works in two phases. During an update it only sets whether the command is
    /// enabled, which needs a login token. Otherwise it opens its dialog. Here the region dialog
    /// gets the live AnalyticsFile.
    /// </summary>
    protected bool OnPickRegionsCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = (Caller.DataFeed.LoginToken != null);
        return true;
      }
      else
      {
        // The selected feed is copied into the file first, so the dialog queries the feed that is
        // currently chosen.
        if (Caller.SelectedFeed != null)
          Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;
        var d = new GenericDialog<PickRegionDialogPage>();
        d.InitializeComponent();
        d.Page.DataFeed = Caller.DataFeed;
        d.Page.AnalyticsFile = Caller.AnalyticsFile;
        // Cancelling returns false and records no operation.
        if (!d.Run(this).IsTrue())
          return false;

        // The four region selections and the IncludeROW flag are applied as one undoable step. Do
        // and undo reload the region bindings together with IncludeROW.
        var c = Caller.BeginOperation("Select regions");
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents",    d.Page.ContinentTable.GetSelected());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries",     d.Page.CountryTable.GetSelected());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions",       d.Page.RegionTable.GetSelected());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities",        d.Page.CityTable.GetSelected());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROW",    d.Page.Content._mIncludeROW.IsChecked.IsTrue());
        c.UndoAction += (object by, EventArgs e) =>
          {
            PropertyBag.ReloadBindings("XmlFile/UIRegions", "XmlFile/IncludeROW");
          };
        c.DoAction += (object by, EventArgs e) =>
          {
            PropertyBag.ReloadBindings("XmlFile/UIRegions", "XmlFile/IncludeROW");
          };
        c.Run();

        return true;
      }
    }

    protected bool OnPickPagesCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = (Caller.DataFeed.LoginToken != null);
        return true;
      }
      else
      {
        if (Caller.SelectedFeed != null)
          Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;
        var d = new GenericDialog<PickPageDialogPage>();
        d.InitializeComponent();
        d.Page.DataFeed = Caller.DataFeed;
        // Unlike the region dialog, the page dialog works on the result of Clone. Its filters
        // reach Caller only through the property changes below.
        d.Page.AnalyticsFile = (WebAnalyticsFile)Caller.AnalyticsFile.Clone();
        if (!d.Run(this).IsTrue())
          return false;

        var c = Caller.BeginOperation("Select pages");
        StringList sl = new StringList();
        sl.AddUnique(d.Page.GetSelectedPages());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", sl);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", d.Page.CategoryTable.GetSelected());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROP",    d.Page.Content._mIncludeROP.IsChecked.IsTrue());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageFilters",   d.Page.AnalyticsFile.PageFilters.ToArray());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EnablePageFilters", d.Page.AnalyticsFile.EnablePageFilters);
        c.UndoAction += (object by, EventArgs e) =>
        {
          PropertyBag.ReloadBindings("XmlFile/UIPages", "XmlFile/IncludeROP");
        };
        c.DoAction += (object by, EventArgs e) =>
        {
          PropertyBag.ReloadBindings("XmlFile/UIPages", "XmlFile/IncludeROP");
        };
        c.Run();
        // After the operation, the whole page is reloaded from the bag, not only the page bindings
        // that do and undo refresh.
        ReloadFromBag();

        return true;
      }
    }

    protected bool OnGreatSelectCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = (Caller.DataFeed.LoginToken != null);
        return true;
      }
      else
      {
        if (Caller.SelectedFeed != null)
          Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;
        var d = new GenericDialog<GreatSelectDialogPage>();
        d.InitializeComponent();
        d.Page.DataFeed = Caller.DataFeed;
        // The dialog gets a new file built from an XML clone of the document and its own
        // PropertyBag over that file, so its bindings edit the new file and not Caller's file.
        d.Page.AnalyticsFile = new TeldedorWebAnalyticsFile(Caller.AnalyticsFile.Document.XmlClone());
        d.Page.PropertyBag = new PropertyBag(d.Page.AnalyticsFile);
        if (!d.Run(this).IsTrue())
          return false;

        // Eleven values are copied back in one undoable step: date range, start and end dates,
        // split start and end dates, pages, page categories and the four region levels. So many
        // controls are affected that do and undo reload the whole page.
        var c = Caller.BeginOperation("GreatSelect".Trademark());
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/DateRange", d.Page.AnalyticsFile.DateRange);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/StartDate", d.Page.AnalyticsFile.StartDate);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EndDate", d.Page.AnalyticsFile.EndDate);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitStartDate", d.Page.AnalyticsFile.SplitStartDate);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitEndDate", d.Page.AnalyticsFile.SplitEndDate);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", d.Page.AnalyticsFile.Pages);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", d.Page.AnalyticsFile.PageCategories);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", d.Page.AnalyticsFile.Continents);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", d.Page.AnalyticsFile.Countries);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", d.Page.AnalyticsFile.Regions);
        c.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", d.Page.AnalyticsFile.Cities);
        c.UndoAction += (object by, EventArgs e) =>
          {
            ReloadFromBag();
          };
        c.DoAction += (object by, EventArgs e) =>
          {
            ReloadFromBag();
          };
        c.Run();

        return true;
      }
    }
  }
}
