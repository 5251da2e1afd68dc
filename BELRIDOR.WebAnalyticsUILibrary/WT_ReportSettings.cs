/*
 * Runs the settings dialog page for an analytics report, reading and writing the caller editor's
 * file through its property bag. Three picker commands each open a sub-dialog and, on
 * confirmation, copy its results back as one Operation whose do and undo actions reload the
 * affected bindings. Input changes keep control enablement, split blocks and warnings consistent
 * with provider, date range and split method, and persist settings. When the file's current
 * selection or basic hash differs from the stored one, shown stats are reset and selection stats
 * download on a background thread, after which the lifetime metrics panel is rebuilt.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  /// <summary>
  /// Settings page whose content is AppReportSettingsPageContent and whose Caller is the
  /// AnalyticsEditor that owns the report file and data feed.
  /// </summary>
  public class AppReportSettingsDialogPage : DialogPageWithCaller<AppReportSettingsPageContent, AnalyticsEditor>
  {
    #region Member Functions

    /// <summary>
    /// Called once in the update pass, where it only sets enablement (requires a login token), and
    /// again to execute, where it runs the region picker.
    /// </summary>
    protected bool OnPickRegionsCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = Caller.DataFeed.LoginToken != null;
        return true;
      }

      // Copies the selected feed's property id into the file before opening the picker, so the
      // picker receives a file already set to that feed.
      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<PickRegionDialogPage> f = new GenericDialog<PickRegionDialogPage>();
      f.InitializeComponent();
      f.Page.DataFeed = Caller.DataFeed;
      // Unlike the page picker, this passes the caller's live file rather than a clone.
      f.Page.AnalyticsFile = Caller.AnalyticsFile;
      // A cancelled dialog returns false and leaves the file untouched.
      if (!f.Run(this).IsTrue())
        return false;
      Operation op = Caller.BeginOperation("Select regions");
      // All five region-related values are recorded in the same Operation, together with the
      // IncludeROW checkbox state.
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", f.Page.ContinentTable.GetSelected());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", f.Page.CountryTable.GetSelected());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", f.Page.RegionTable.GetSelected());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", f.Page.CityTable.GetSelected());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROW", f.Page.Content._mIncludeROW.IsChecked.IsTrue());
      // Both undo and redo refresh the derived UIRegions binding and IncludeROW, so the controls
      // show the values just applied.
      op.UndoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIRegions", "XmlFile/IncludeROW"); };
      op.DoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIRegions", "XmlFile/IncludeROW"); };
      op.Run();
      return true;
    }

    /// <summary>
    /// Same update/execute split as the region command, but the picker edits a clone, so
    /// page-filter edits inside it reach the caller only through the property changes below.
    /// </summary>
    protected bool OnPickPagesCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = Caller.DataFeed.LoginToken != null;
        return true;
      }

      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<PickPageDialogPage> f = new GenericDialog<PickPageDialogPage>();
      f.InitializeComponent();
      f.Page.DataFeed = Caller.DataFeed;
      f.Page.AnalyticsFile = (WebAnalyticsFile) Caller.AnalyticsFile.Clone();
      if (!f.Run(this).IsTrue())
        return false;
      Operation op = Caller.BeginOperation("Select pages");
      // AddUnique drops duplicate pages returned by the picker before they are stored.
      StringList x = new StringList();
      x.AddUnique(f.Page.GetSelectedPages());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", x);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", f.Page.CategoryTable.GetSelected());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROP", f.Page.Content._mIncludeROP.IsChecked.IsTrue());
      // Filters are copied to an array taken from the clone, not passed as the clone's live list.
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageFilters", f.Page.AnalyticsFile.PageFilters.ToArray());
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EnablePageFilters", f.Page.AnalyticsFile.EnablePageFilters);
      op.UndoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIPages", "XmlFile/IncludeROP"); };
      op.DoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIPages", "XmlFile/IncludeROP"); };
      op.Run();
      // Unlike the region command, the whole page is reloaded from the bag after the operation
      // runs.
      ReloadFromBag();
      return true;
    }

    /// <summary>
    /// Opens the combined selector on a deep XML copy of the report file, with its own property
    /// bag, so dialog bindings write only to the copy until the user confirms.
    /// </summary>
    protected bool OnGreatSelectCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      {
        cc.IsEnabled = Caller.DataFeed.LoginToken != null;
        return true;
      }

      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<GreatSelectDialogPage> f = new GenericDialog<GreatSelectDialogPage>();
      f.InitializeComponent();
      f.Page.DataFeed = Caller.DataFeed;
      f.Page.AnalyticsFile = new TeldedorWebAnalyticsFile(Caller.AnalyticsFile.Document.XmlClone());
      f.Page.PropertyBag = new PropertyBag(f.Page.AnalyticsFile);
      if (!f.Run(this).IsTrue())
        return false;
      // The operation name is passed through Trademark() before display.
      Operation op = Caller.BeginOperation("GreatSelect".Trademark());
      // Only date-range, split-date, page and region values are copied back; any other settings
      // changed in the selector are discarded.
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/DateRange", f.Page.AnalyticsFile.DateRange);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/StartDate", f.Page.AnalyticsFile.StartDate);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EndDate", f.Page.AnalyticsFile.EndDate);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitStartDate", f.Page.AnalyticsFile.SplitStartDate);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitEndDate", f.Page.AnalyticsFile.SplitEndDate);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", f.Page.AnalyticsFile.Pages);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", f.Page.AnalyticsFile.PageCategories);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", f.Page.AnalyticsFile.Continents);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", f.Page.AnalyticsFile.Countries);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", f.Page.AnalyticsFile.Regions);
      op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", f.Page.AnalyticsFile.Cities);
      // A full reload on both undo and redo, because these changes touch many bound controls at
      // once.
      op.UndoAction += delegate { ReloadFromBag(); };
      op.DoAction += delegate { ReloadFromBag(); };
      op.Run();
      return true;
    }


    #endregion

    #region Constructors

    /// <summary>
    /// Operation support and automatic dependent-control updates are switched on before
    /// InitializeComponent builds the controls.
    /// </summary>
    public AppReportSettingsDialogPage(AnalyticsEditor ed) : base(ed)
    {
      Title = "Setup";
      EnableOperations = true;
      EnableAutoUpdateDependentControls = true;
      InitializeComponent();
    }


    /// <summary>
    /// Fills the combo boxes with their value lists; a hard-coded provider or user name then locks
    /// the matching control to that value.
    /// </summary>
    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
      Content.sync_XmlFile_ReportType.ItemsSource = new ReportTypeUIValueCollection();
      Content.sync_XmlFile_DateRange.ItemsSource = new DateRangeForAppStatsUIValueCollection();
      Content.sync_XmlFile_Granularity.ItemsSource = new TimeTypeUIValueCollection();
      Content.sync_XmlFile_Provider.ItemsSource = new ProviderForAppStatsUIValueCollection();
      Content.sync_XmlFile_SplitDateRange.ItemsSource = new DateRangeUIValueCollection(false, true);
      Content.sync_XmlFile_SplitMethod.ItemsSource = new SplitMethodForAppStatsUIValueCollection();

      if (WebBaseFile.HardCodedProvider != null)
      {
        Content.sync_XmlFile_Provider.IsEnabled = false;
        Content.sync_XmlFile_Provider.SetControlValue(WebBaseFile.HardCodedProvider);
      }

      if (WebBaseFile.HardCodedUserName != null)
      {
        Content.sync_XmlFile_UserName.IsEnabled = false;
        Content.sync_XmlFile_UserName.SetControlValue(WebBaseFile.HardCodedUserName);
      }
    }


    /// <summary>
    /// Feed lists come from the login's user entries; the split-feed list gets a not-set entry
    /// prepended so no split feed can be chosen.
    /// </summary>
    protected override void InitialLoadFromBag()
    {
      base.InitialLoadFromBag();

      Content.sync_SelectedFeed.ItemsSource = Caller.DataFeed.UserEntries;
      Content.sync_SelectedSplitFeed.ItemsSource = UIValue.PrependNotSetEntry(Caller.DataFeed.UserEntries);

      if (WebBaseFile.HardCodedFeed != null)
      {
        Content.sync_SelectedFeed.IsEnabled = false;
        Content.sync_SelectedFeed.SetControlValue(Caller.HardCodedSelectedFeed);
      }
      // Shows whatever lifetime metrics are already stored on the file, before any download.
      LoadBasicStats();
    }


    /// <summary>
    /// Closing is refused while the split warning is visible; its text is reported to the user
    /// instead of running base validation.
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

      // The selection rows stay disabled until a login token exists.
      Content._mRow2.IsEnabled = Caller.DataFeed.LoginToken != null;
      Content._mRow3.IsEnabled = Caller.DataFeed.LoginToken != null;
      Content._mRow4.IsEnabled = Caller.DataFeed.LoginToken != null;

      // A refresh starts only when no background thread is running, a feed is selected and the
      // provider is not a demo sheet.
      if (BackgroundThread == null && Caller.SelectedFeed != null && !Caller.AnalyticsFile.Provider.IsDemoSheet())
      {
        if (Caller.AnalyticsFile.CurrentSelectionHash != Caller.AnalyticsFile.StoredSelectionHash
            || Caller.AnalyticsFile.CurrentBasicHash != Caller.AnalyticsFile.StoredBasicHash)
        {
          // The basic stats panel is cleared only when the basic hash changed; a selection-only
          // change keeps it.
          if (Caller.AnalyticsFile.StoredBasicHash != Caller.AnalyticsFile.CurrentBasicHash)
            Content._mBasicStatsContainer.Children.Clear();
          // Selection results are reset before the reload so the page does not show figures for
          // the previous selection while the download runs.
          Caller.AnalyticsFile.SelectionVisits = 0;
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
          ReloadFromBag();
          // When the thread finishes, OnBackgroundThreadFinished rebuilds the stats panel.
          StartBackgroundThread(delegate { Caller.DataFeed.TryDownloadSelectionStats(Caller.AnalyticsFile); });
        }
      }
    }


    /// <summary>
    /// Receives the control that changed, or null; both enum values are read first because several
    /// branches below depend on them.
    /// </summary>
    protected override void OnInputChanged(object c)
    {
      DateRange dr;
      Provider p;

      dr = Content.sync_XmlFile_DateRange.GetControlEnum<DateRange>();
      p = Content.sync_XmlFile_Provider.GetControlEnum<Provider>();

      if (c == Content.sync_XmlFile_Provider)
      {
        // Archive and demo-sheet providers get a fixed login token and lose the time slot count;
        // any other provider triggers a new login only if a token already exists.
        if (p == Provider.Archive)
        {
          Caller.DataFeed.LoginToken = "archive";
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
        }
        else if (p.IsDemoSheet())
        {
          Caller.DataFeed.LoginToken = "demo";
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;
        }
        else if (Caller.DataFeed.LoginToken != null)
        {
          new LoginCommand().ExecuteOn(this);
        }
      }


      // Changing feed or provider clears all four region lists in one operation, since regions
      // picked for one feed are not carried to another.
      if (c == Content.sync_SelectedFeed || c == Content.sync_XmlFile_Provider)
      {
        Operation op = Caller.BeginOperation("Reset regions");
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", null);
        op.UndoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIRegions"); };
        op.DoAction += delegate { PropertyBag.ReloadBindings("XmlFile/UIRegions"); };
        op.Run();
      }

      // Range enables both start and end dates, while Range2 enables only the start date.
      Content.sync_XmlFile_StartDate.IsEnabled = dr == DateRange.Range || dr == DateRange.Range2;
      Content.sync_XmlFile_EndDate.IsEnabled = dr == DateRange.Range;
      // Demo providers disable user name and feed choice; hard-coded values keep them disabled for
      // other providers too.
      Content.sync_XmlFile_UserName.IsEnabled = !p.IsDemo() && WebBaseFile.HardCodedUserName == null;
      Content.sync_SelectedFeed.IsEnabled = !p.IsDemo() && WebBaseFile.HardCodedFeed == null;
      Content.sync_SelectedSplitFeed.IsEnabled = !p.IsDemo();


      SplitMethod sm;
      sm = Content.sync_XmlFile_SplitMethod.GetControlEnum<SplitMethod>();
      DateRange dr2;


      dr2 = Content.sync_XmlFile_SplitDateRange.GetControlEnum<DateRange>();

      Content.sync_XmlFile_SplitStartDate.IsEnabled =
        dr2 == DateRange.Range ||
        dr2 == DateRange.Range2;
      Content.sync_XmlFile_SplitEndDate.IsEnabled =
        dr2 == DateRange.Range;

      DateTimeSpan z2;

      z2 = Caller.AnalyticsFile.PrimaryComputedDateSpan;

      Content._mSplitDateBlock.SetVisible(sm == SplitMethod.SplitOnTime);
      Content._mSplitFeedBlock.SetVisible(sm == SplitMethod.SplitOnFeed);
      Content._mSplitDateBlock.IsEnabled = sm == SplitMethod.SplitOnTime;
      // This warning is what ValidateInput checks: splitting on time with no computed split span
      // blocks closing.
      Content._mSplitWarning.SetVisible(sm == SplitMethod.SplitOnTime && Caller.AnalyticsFile.ComputedSplitSpan == null);
      Content._mSplitWarning2.SetVisible(z2.IsInvalid);

      // Settings are persisted only for a real control with a sync path; a null c skips this.
      if (c != null && ((FrameworkElement)c).GetSyncPath() != null)
        Caller.PersistSettings();

      // Archive and demo-sheet providers have no lifetime stats to show, so the panel is emptied.
      if (p == Provider.Archive || p.IsDemoSheet())
        Content._mBasicStatsContainer.Children.Clear();
      base.OnInputChanged(c);
    }


    /// <summary>
    /// Rebuilds the metrics panel once the background download completes.
    /// </summary>
    protected override void OnBackgroundThreadFinished()
    {
      base.OnBackgroundThreadFinished();
      LoadBasicStats();
    }


    /// <summary>
    /// Take all the stored metrics and load them onto a block inside the dialog
    /// </summary>
    protected void LoadBasicStats()
    {
      WebAnalyticsFile g;
      StackPanel h;
      StackPanel z3;
      TextBlock z4;
      StackPanel z8;
      StackPanel za;
      StackPanel zc;

      g = Caller.AnalyticsFile;
      Brush y2;
      // The file's DownloadLock is held while its metrics are read and the panel is rebuilt.
      lock (g.DownloadLock)
      {
        h = new StackPanel();
        h.Orientation = Orientation.Horizontal;
        Content._mBasicStatsContainer.Children.Clear();
        Content._mBasicStatsContainer.Children.Add(h);
        y2 = Brushes.Gray;

        // The row has four columns: labels, right-aligned values, a second label column and its
        // value column.
        z3 = new StackPanel();
        z3.Margin = new Thickness(0, 0, 8, 0);
        h.Children.Add(z3);

        // Each label here is matched by a value in the next column under the same null check, so
        // rows line up.
        if (g.FirstDate != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z3.Children.Add(z2);
          String q;
          q = "Tracking started";
          z2.Inlines.SetFormat(q, null);
        }
        if (g.LastDate != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z3.Children.Add(z2);
          String q;
          q = "Last activity".Fmt(g.LastDate.Value.ToShortDateString());
          z2.Inlines.SetFormat(q, null);
        }
        if (g.LifetimeUniqueVisits != null)
        {
          z4 = new TextBlock();
          z4.Foreground = y2;
          z3.Children.Add(z4);
          String q;
          q = "Returning users";
          z4.Inlines.SetFormat(q, null);
        }

        z8 = new StackPanel();
        z8.Margin = new Thickness(0, 0, 8, 0);
        h.Children.Add(z8);

        if (g.FirstDate != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z2.TextAlignment = TextAlignment.Right;
          z8.Children.Add(z2);

          String c2;
          // The value is wrapped in [b] tags and handed to SetFormat for rendering.
          c2 = "[b]{0}[/b]".Fmt(g.FirstDate.Value.ToShortDateString());
          z2.Inlines.SetFormat(c2, null);
        }
        if (g.LastDate != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z2.TextAlignment = TextAlignment.Right;
          z8.Children.Add(z2);
          String q;
          q = "[b]{0}[/b]".Fmt(g.LastDate.Value.ToShortDateString());
          z2.Inlines.SetFormat(q, null);
        }
        if (g.LifetimeUniqueVisits != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z2.TextAlignment = TextAlignment.Right;
          z8.Children.Add(z2);
          double z9;
          // Returning-user share is unique lifetime visits over all lifetime visits, e.g. 250 /
          // 1000 = 0.25, shown as "25%"; the int cast truncates, so 0.256 also shows 25.
          z9 = (double)g.LifetimeUniqueVisits.Value / (double)g.LifetimeVisits.Value;
          String q;
          q = "[b]{0}%[/b]".Fmt((int)(z9 * 100));
          z2.Inlines.SetFormat(q, null);
        }

        za = new StackPanel();
        za.Margin = new Thickness(0, 0, 8, 0);
        h.Children.Add(za);

        if (g.LifetimeVisits != null)
        {
          z4 = new TextBlock();
          z4.Foreground = y2;
          za.Children.Add(z4);
          String q;
          q = "Total users";
          z4.Inlines.SetFormat(q, null);
        }

        zc = new StackPanel();
        h.Children.Add(zc);

        if (g.LifetimeVisits != null)
        {
          TextBlock z2;
          z2 = new TextBlock();
          z2.Foreground = y2;
          z2.TextAlignment = TextAlignment.Right;
          zc.Children.Add(z2);
          String q;
          // The "0,0" format groups thousands, e.g. 12345 becomes "12,345" with the current
          // culture's separator.
          q = "[b]{0}[/b]".Fmt(g.LifetimeVisits.Value.ToString("0,0"));
          z2.Inlines.SetFormat(q, null);
        }
      }
    }


    #endregion

    #region Uncategorized

    /// <summary>
    /// Dispatches by item command name; each handler serves both the update and execute passes, and
    /// other commands go to the base page.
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

    #endregion
  }
}
