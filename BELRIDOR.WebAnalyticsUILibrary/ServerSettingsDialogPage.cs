/*
 * A WPF settings page for an analytics editor. It fills the page's choice lists, loads the stored
 * settings and locks or unlocks controls according to the provider, any archive or report sheet,
 * and any hard-coded values. OnInputChanged reacts to each edit: it resets the geo and page picks
 * when the feed or provider changes, shows the split warnings and saves the settings.
 * CheckRefreshStatus notices when the selection hashes differ from the stored ones and starts a
 * background download of selection stats; OnBackgroundThreadFinished then reloads the dependent
 * bindings and redraws the lifetime stats panel. The pick commands run sub-dialogs and apply their
 * results as undoable operations that reload the page.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
  /// <summary>
  /// Page whose Caller is the AnalyticsEditor; every setting it shows is read from and written to
  /// the editor's AnalyticsFile and DataFeed.
  /// </summary>
  public class ServerSettingsDialogPage : DialogPageWithCaller<ServerSettingsPageContent, AnalyticsEditor>
  {
    public ServerSettingsDialogPage(AnalyticsEditor ed)
      : base(ed)
    {
      Title = "Setup";

      EnableOperations = true;
      EnableAutoUpdateDependentControls = true;

      InitializeComponent();
    }

    #region InitializeComponent1
    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();

      Content.sync_XmlFile_NumberOfObservations.ItemsSource = new NumberOfObservationsUIValueCollection();
      Content.sync_XmlFile_DateRange.ItemsSource = new DateRangeUIValueCollection();
      Content.sync_XmlFile_Granularity.ItemsSource = new TimeTypeUIValueCollection();
      Content.sync_XmlFile_Provider.ItemsSource = new ProviderUIValueCollection();
      Content.sync_XmlFile_SplitDateRange.ItemsSource = new DateRangeUIValueCollection(false, true);
      Content.sync_XmlFile_SplitMethod.ItemsSource = new SplitMethodUIValueCollection();
      // Split method is disabled under the demo brand; SetArchiveStatus applies the same brand
      // check again each time it recomputes enabled states.
      Content.sync_XmlFile_SplitMethod.IsEnabled = Branding.Name != Brand.WebAnalyticsDemo;
    }
    #endregion

    #region InitialLoadFromBag
    protected override void InitialLoadFromBag()
    {
      // The wizard control is shown only outside public releases and only when the editor reports
      // a developer.
      Content._mEdmanWizard.SetVisible(GlobalVariables.ReleaseStatus != ReleaseStatus.Public && Caller.IsDeveloper);
      
      // Both feed lists are assigned before the base load, so the values loaded from the bag have
      // entries to select; only the split feed list gets a not-set entry in front, letting a split
      // be left without a second feed.
      Content.sync_SelectedFeed.ItemsSource = Caller.DataFeed.UserEntries;
      Content.sync_SelectedSplitFeed.ItemsSource = Caller.DataFeed.UserEntries.PrependNotSetEntry();
      base.InitialLoadFromBag();

      // Applied after the base load so the hard-coded feed replaces whatever the bag held, and the
      // user cannot change it.
      if (WebBaseFile.HardCodedFeed != null)
      {
        Content.sync_SelectedFeed.IsEnabled = false;
        Content.sync_SelectedFeed.SetControlValue(Caller.HardCodedSelectedFeed);
      }

      LoadBasicStats();
    }
    #endregion

    #region ValidateInput
    /// <summary>
    /// The split warnings are shown or hidden by OnInputChanged; the first visible one has its text
    /// reported, and validation stops there without reaching the base checks.
    /// </summary>
    public override bool ValidateInput()
    {
      // report split date error
      if (Content._mSplitWarning.IsVisible)
      {
        UM.Format(Content._mSplitWarning.Text);
        UM.ReportException();
        return false;
      }
      if (Content._mSplitWarning2.IsVisible)
      {
        UM.Format(Content._mSplitWarning2.Text);
        UM.ReportException();
        return false;
      }
      // all ok
      return base.ValidateInput();
    }
    #endregion

    #region CheckRefreshStatus
    /// <summary>
    /// Runs the base refresh first, then gates rows 2 to 4 on having a login token (the archive and
    /// demo providers set fixed tokens in OnInputChanged).
    /// </summary>
    protected override void CheckRefreshStatus()
    {
      base.CheckRefreshStatus();

      Content._mRow2.IsEnabled = Caller.DataFeed.LoginToken != null;
      Content._mRow3.IsEnabled = Caller.DataFeed.LoginToken != null;
      Content._mRow4.IsEnabled = Caller.DataFeed.LoginToken != null;

      // Copies the chosen feed's WebPropertyId into the file so the hashes compared below reflect
      // the current feed.
      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      // A new download starts only if none is running, a feed is chosen and the provider is not a
      // demo sheet; this keeps a second thread from starting while the first still fills the file.
      if (BackgroundThread == null && Caller.SelectedFeed != null &&
          !Caller.AnalyticsFile.Provider.IsDemoSheet()) 
      {
        if (Caller.AnalyticsFile.CurrentSelectionHash != Caller.AnalyticsFile.StoredSelectionHash || Caller.AnalyticsFile.CurrentBasicHash != Caller.AnalyticsFile.StoredBasicHash)
        {
          // The lifetime stats are cleared only when the basic hash changed; a change to the
          // selection hash alone keeps the panel.
          if (Caller.AnalyticsFile.StoredBasicHash != Caller.AnalyticsFile.CurrentBasicHash)
            Content._mBasicStatsContainer.Children.Clear();

          Caller.AnalyticsFile.SelectionVisits = 0; // reset to zero until discovered
          Caller.AnalyticsFile.SelectionTimeSlotCount = null;

          ReloadFromBag();
          // The download runs off the UI thread; OnBackgroundThreadFinished picks up its results.
          StartBackgroundThread(() => Caller.DataFeed.TryDownloadSelectionStats(Caller.AnalyticsFile));
        }
      }
    }
    #endregion

    #region SetArchiveStatus
    /// <summary>
    /// Recomputes which controls can be edited. allLocked is true when the file has an alter ego,
    /// an archive or a report sheet, and it locks nearly everything except the provider, which
    /// stays open for the Archive and demo-sheet providers.
    /// </summary>
    protected void SetArchiveStatus()
    {
      DateRange dateRange = Content.sync_XmlFile_DateRange.GetControlEnum<DateRange>();
      SplitMethod splitMethod = Content.sync_XmlFile_SplitMethod.GetControlEnum<SplitMethod>();
      DateRange splitDateRange = Content.sync_XmlFile_SplitDateRange.GetControlEnum<DateRange>();

      WebAnalyticsFile waFile = Caller.AnalyticsFile;
      DataArchive archive = waFile.Archive;
      ReportSheet reportSheet = waFile.ReportSheet;
      bool allLocked = waFile.AlterEgo != null || archive != null || reportSheet != null;

      Content.sync_XmlFile_Provider.IsEnabled = !allLocked || waFile.Provider == Provider.Archive || waFile.Provider.IsDemoSheet();
      Content.sync_XmlFile_UserName.IsEnabled = !allLocked && waFile.Provider != Provider.Demo && WebBaseFile.HardCodedUserName == null;
      Content.sync_SelectedFeed.IsEnabled = !allLocked && !waFile.Provider.IsDemo() && WebBaseFile.HardCodedFeed == null;
      Content.sync_SelectedSplitFeed.IsEnabled = !allLocked && !waFile.Provider.IsDemo();
      Content.sync_XmlFile_DateRange.IsEnabled = !allLocked;
      // Example: DateRange.Custom enables both start and end; DateRange.OnDate enables only the
      // start; any other range enables neither.
      Content.sync_XmlFile_StartDate.IsEnabled = !allLocked && (dateRange == DateRange.Custom || dateRange == DateRange.OnDate);
      Content.sync_XmlFile_EndDate.IsEnabled = !allLocked && dateRange == DateRange.Custom;
      Content.sync_XmlFile_SplitDateRange.IsEnabled = !allLocked;
      Content.sync_XmlFile_SplitEndDate.IsEnabled = !allLocked && splitDateRange == DateRange.Custom;
      Content.sync_XmlFile_SplitStartDate.IsEnabled = !allLocked && (splitDateRange == DateRange.Custom || splitDateRange == DateRange.OnDate);
      // Only a report sheet locks the number of observations; an archive or alter ego alone does
      // not.
      Content.sync_XmlFile_NumberOfObservations.IsEnabled = reportSheet == null;

      // With an archive, granularity and split method follow the archive file's AllGranularities
      // and AllSplits flags instead of allLocked.
      if (archive != null)
      {
        Content.sync_XmlFile_Granularity.IsEnabled = archive.ArchiveFile.AllGranularities;
        Content.sync_XmlFile_SplitMethod.IsEnabled = archive.ArchiveFile.AllSplits && (Branding.Name != Brand.WebAnalyticsDemo);
      }
      else
      {
        Content.sync_XmlFile_Granularity.IsEnabled = !allLocked;
        Content.sync_XmlFile_SplitMethod.IsEnabled = !allLocked && (Branding.Name != Brand.WebAnalyticsDemo);
      }

      // Hard-coded provider and user name are applied last so they override the enabled states
      // computed above.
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
    #endregion

    #region OnInputChanged
    /// <summary>
    /// c is the control that changed and may be null. The provider is read before any branch
    /// because it is needed again near the end.
    /// </summary>
    protected override void OnInputChanged(object c)
    {
      Provider provider = Content.sync_XmlFile_Provider.GetControlEnum<Provider>();
      if (c == Content.sync_XmlFile_Provider)
      {
        // Archive and demo-sheet providers get fixed login tokens, which enable the login-gated
        // rows and commands; the time slot count is cleared for them.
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

      // A new feed or provider clears continents, countries, regions, cities and pages in one
      // undoable "Reset regions" step; doing or undoing it reloads the UIRegions and UIPages
      // bindings so the summaries follow.
      if (c == Content.sync_SelectedFeed || c == Content.sync_XmlFile_Provider)
      {
        Operation op;
        op = Caller.BeginOperation("Reset regions");
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", null);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", null);
        op.UndoAction += (bw, e) => PropertyBag.ReloadBindings("XmlFile/UIRegions");
        op.DoAction += (by, e) => PropertyBag.ReloadBindings("XmlFile/UIRegions");
        op.UndoAction += (cc, e) => PropertyBag.ReloadBindings("XmlFile/UIPages");
        op.DoAction += (@do, e) => PropertyBag.ReloadBindings("XmlFile/UIPages");
        op.Run();
      }

      // The split date block and the split feed block show only for their own split method. The
      // first warning appears when splitting on time while the primary span is null; the second
      // appears when the computed start is after the end. ValidateInput refuses to proceed while
      // either warning is visible.
      SplitMethod splitMethod =  Content.sync_XmlFile_SplitMethod.GetControlEnum<SplitMethod>();
      DateTimeSpan dateSpan = Caller.AnalyticsFile.PrimaryComputedDateSpan;
      Content._mSplitDateBlock.SetVisible(splitMethod == SplitMethod.SplitOnTime);
      Content._mSplitFeedBlock.SetVisible(splitMethod == SplitMethod.SplitOnFeed);
      Content._mSplitDateBlock.IsEnabled = splitMethod == SplitMethod.SplitOnTime;
      Content._mSplitWarning.SetVisible(splitMethod == SplitMethod.SplitOnTime && dateSpan == null);
      Content._mSplitWarning2.SetVisible(Caller.AnalyticsFile.ComputedDateSpan.Start > Caller.AnalyticsFile.ComputedDateSpan.End);

      // Enabled states are recomputed after the visibility changes, so the current provider and
      // date range choices apply.
      SetArchiveStatus();

      // GetSyncPath is non-null only for controls bound to a setting path.
      if (c != null && ((FrameworkElement)c).GetSyncPath() != null) // only sync controls trigger a save
        Caller.PersistSettings();

      // Archive and demo-sheet providers keep no lifetime stats panel.
      if (provider == Provider.Archive || provider.IsDemoSheet())
        Content._mBasicStatsContainer.Children.Clear();

      base.OnInputChanged(c);
    }
    #endregion



    #region OnBackgroundThreadFinished
    /// <summary>
    /// After a download the bindings that depend on the downloaded data are reloaded, then the
    /// stats panel is rebuilt from the new values.
    /// </summary>
    protected override void OnBackgroundThreadFinished()
    {
      base.OnBackgroundThreadFinished();
      ReloadSyncable("XmlFile/UITime"); // granularities might have changed
      ReloadSyncable("XmlFile/UIPages");
      ReloadSyncable("XmlFile/UIRegions");
      ReloadSyncable("XmlFile/UIMedia");
      ReloadSyncable("XmlFile/UISplitInfoNoHeader");
      LoadBasicStats();
    }
    #endregion

    #region LoadBasicStats
    /// <summary>
    /// Builds the lifetime stats panel as four columns: labels, values, labels, values. The file's
    /// DownloadLock is held while reading, so the values are not read while holding it elsewhere
    /// changes them.
    /// </summary>
    protected void LoadBasicStats()
    {
      WebAnalyticsFile analyticsFile = Caller.AnalyticsFile;
      lock (analyticsFile.DownloadLock)
      {
        StackPanel stack = new StackPanel { Orientation = Orientation.Horizontal };
        // The container is cleared and given one new row on every call, so repeated calls replace
        // the panel rather than add to it.
        Content._mBasicStatsContainer.Children.Clear();
        Content._mBasicStatsContainer.Children.Add(stack);
        Brush light = Brushes.Gray;

        // left label block
        StackPanel block1 = new StackPanel { Margin = new Thickness(0.0, 0, 8, 0) };
        stack.Children.Add(block1);

        if (analyticsFile.FirstDate != null)
        {
          TextBlock first = new TextBlock { Foreground = light };
          block1.Children.Add(first);
          first.Inlines.SetFormat("Tracking started", null);
        }
        if (analyticsFile.LastDate != null)
        {
          TextBlock last = new TextBlock { Foreground = light };
          block1.Children.Add(last);
          last.Inlines.SetFormat("Last activity".Fmt(analyticsFile.LastDate.Value.ToShortDateString()), null);
        }
        if (analyticsFile.LifetimeUniqueVisits != null)
        {
          TextBlock unique = new TextBlock { Foreground = light };
          block1.Children.Add(unique);
          unique.Inlines.SetFormat("Returning visits", null);
        }

        // middle value block
        StackPanel block2 = new StackPanel { Margin = new Thickness(0.0, 0, 8, 0) };
        stack.Children.Add(block2);

        if (analyticsFile.FirstDate != null)
        {
          TextBlock first = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block2.Children.Add(first);
          first.Inlines.SetFormat("[b]{0}[/b]".Fmt(analyticsFile.FirstDate.Value.ToShortDateString()), null);
        }
        if (analyticsFile.LastDate != null)
        {
          TextBlock last = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block2.Children.Add(last);
          last.Inlines.SetFormat("[b]{0}[/b]".Fmt(analyticsFile.LastDate.Value.ToShortDateString()), null);
        }
        // The ratio needs both counts. Example: 300 unique and 1200 total gives 0.25, shown as
        // "25%"; the int cast truncates, so 0.257 also shows 25.
        if (analyticsFile.LifetimeUniqueVisits != null && analyticsFile.LifetimeVisits != null) // LifetimeVisits can be null on clean installs
        {
          TextBlock unique = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block2.Children.Add(unique);
          double val = ((double)analyticsFile.LifetimeUniqueVisits.Value / (double)analyticsFile.LifetimeVisits.Value);
          unique.Inlines.SetFormat("[b]{0}%[/b]".Fmt((int)(val * 100.0)), null);
        }

        // right label block
        StackPanel block3 = new StackPanel { Margin = new Thickness(0.0, 0, 8, 0) };
        stack.Children.Add(block3);

        if (analyticsFile.LifetimeVisits != null)
        {
          TextBlock visits = new TextBlock { Foreground = light };
          block3.Children.Add(visits);
          visits.Inlines.SetFormat("Total visits", null);
        }
        if (analyticsFile.LifetimePageviews != null)
        {
          TextBlock views = new TextBlock { Foreground = light };
          block3.Children.Add(views);
          views.Inlines.SetFormat("Total pageviews", null);
        }
        if (analyticsFile.LifetimePageviews != null && analyticsFile.LifetimeVisits != null)
        {
          TextBlock viewsPerPerson = new TextBlock { Foreground = light };
          block3.Children.Add(viewsPerPerson);
          viewsPerPerson.Inlines.SetFormat("Pageviews/visit", null);
        }

        // right value block
        StackPanel block4 = new StackPanel();
        stack.Children.Add(block4);
        if (analyticsFile.LifetimeVisits != null)
        {
          TextBlock visits = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block4.Children.Add(visits);
          // The "0,0" format adds group separators, e.g. 1234567 shows as "1,234,567" in an en-US
          // culture.
          visits.Inlines.SetFormat("[b]{0}[/b]".Fmt(analyticsFile.LifetimeVisits.Value.ToString("0,0")), null);
        }
        if (analyticsFile.LifetimePageviews != null)
        {
          TextBlock views = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block4.Children.Add(views);
          views.Inlines.SetFormat("[b]{0}[/b]".Fmt(analyticsFile.LifetimePageviews.Value.ToString("0,0")), null);
        }
        if (analyticsFile.LifetimePageviews != null && analyticsFile.LifetimeVisits != null)
        {
          TextBlock viewsPerPerson = new TextBlock { Foreground = light, TextAlignment = System.Windows.TextAlignment.Right };
          block4.Children.Add(viewsPerPerson);
          // Example: 4500 pageviews over 1200 visits gives 3.75, shown with one decimal as "3.8".
          double val = (double)analyticsFile.LifetimePageviews.Value / (double)analyticsFile.LifetimeVisits.Value;
          viewsPerPerson.Inlines.SetFormat("[b]{0}[/b]".Fmt(val.ToString("F01")), null);
        }
      }
    }
    #endregion

    #region OnPickRegionsCommand
    /// <summary>
    /// Handles both command passes. In the update pass it only sets the enabled state: a login
    /// token is needed, and no report sheet. In the run pass it opens the geo and source picker.
    /// </summary>
    protected bool OnPickRegionsCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      { 
        cc.IsEnabled = Caller.DataFeed.LoginToken != null && Caller.AnalyticsFile.ReportSheet == null;
        return true;
      }

      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<PickGeosAndSourcesDialogPage> dlg = new GenericDialog<PickGeosAndSourcesDialogPage>();
      dlg.InitializeComponent();
      dlg.Page.DataFeed = Caller.DataFeed;
      // The picker receives the editor's own file, not a copy.
      dlg.Page.AnalyticsFile = Caller.AnalyticsFile;

      // On OK the seven selections are written as one undoable operation that reloads the page
      // when done or undone; a cancel returns false and changes nothing.
      if (dlg.Run(this).IsTrue())
      {
        Operation op = Caller.BeginOperation("Select sources and geos");
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", dlg.Page.ContinentTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", dlg.Page.CountryTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", dlg.Page.RegionTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", dlg.Page.CityTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Media", dlg.Page.MediumTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROW", dlg.Page.Content._mIncludeROW.IsChecked.IsTrue());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROS", dlg.Page.Content._mIncludeROS.IsChecked.IsTrue());
        op.UndoAction += (c, e) => ReloadFromBag();
        op.DoAction += (c, e) => ReloadFromBag();
        op.Run();
        return true;
      }
      else
        return false;
    }
    #endregion

    #region OnPickPagesCommand
    /// <summary>
    /// Same gating as the regions command, for picking pages, page categories and page filters.
    /// </summary>
    protected bool OnPickPagesCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      { 
        cc.IsEnabled = Caller.DataFeed.LoginToken != null && Caller.AnalyticsFile.ReportSheet == null;
        return true;
      }

      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<PickPageDialogPage> dlg = new GenericDialog<PickPageDialogPage>();
      dlg.InitializeComponent();
      dlg.Page.DataFeed = Caller.DataFeed;
      // The picker works on the object returned by Clone; on OK the filters and their enabled flag
      // are read back from that object and written to the editor through the operation.
      dlg.Page.AnalyticsFile = (WebAnalyticsFile) Caller.AnalyticsFile.Clone();

      if (dlg.Run(this).IsTrue())
      {
        Operation op = Caller.BeginOperation("Select pages");
        StringList sl = new StringList();
        // Selected pages are gathered through AddUnique into a new StringList before being stored.
        sl.AddUnique(dlg.Page.GetSelectedPages());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", sl);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", dlg.Page.CategoryTable.GetSelected());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROP", dlg.Page.Content._mIncludeROP.IsChecked.IsTrue());

        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageFilters", dlg.Page.AnalyticsFile.PageFilters.ToArray());
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EnablePageFilters", dlg.Page.AnalyticsFile.EnablePageFilters);

        op.UndoAction += (c, e) => ReloadFromBag();
        op.DoAction += (c, e) => ReloadFromBag();
        op.Run();

        ReloadFromBag();
        return true;
      }
      else
        return false;
    }
    #endregion

    #region OnGreatSelectCommand
    /// <summary>
    /// Serves both the GreatSelect and EdmanSelect commands. The EdmanSelect flag is true only when
    /// the command came from the wizard control.
    /// </summary>
    protected bool OnGreatSelectCommand(CommandContext cc)
    {
      if (cc.InUpdate)
      { 
        cc.IsEnabled = Caller.DataFeed.LoginToken != null && Caller.AnalyticsFile.ReportSheet == null;
        return true;
      }

      if (Caller.SelectedFeed != null)
        Caller.AnalyticsFile.Feed = Caller.SelectedFeed.WebPropertyId;

      GenericDialog<GreatSelectDialogPage> dlg = new GenericDialog<GreatSelectDialogPage>();
      dlg.InitializeComponent();
      Caller.DataFeed.EdmanSelect = cc.Command.Control == Content._mEdmanWizard;
      dlg.Page.DataFeed = Caller.DataFeed;
      // The dialog edits a new file built from an XmlClone of the document, with its own
      // PropertyBag; its values reach the editor only through the operation below.
      dlg.Page.AnalyticsFile = new TeldedorWebAnalyticsFile(Caller.AnalyticsFile.Document.XmlClone());
      dlg.Page.PropertyBag = new PropertyBag(dlg.Page.AnalyticsFile);
      if (dlg.Run(this).IsTrue())
        {
        Operation op = Caller.BeginOperation(("GreatSelect").Trademark());

        // In the wizard mode, table caching is turned off, splitting is set to none and the three
        // ROS, ROW and ROP flags are turned on, besides the values copied from the dialog.
        if (Caller.DataFeed.EdmanSelect)
        {
          op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/CacheTables", false);
          op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitMethod", SplitMethod.NoSplit);
          op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROS", true);
          op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROW", true);
          op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/IncludeROP", true);
        }
        // Dates, split dates, pages, categories, geos and media are copied from the dialog's file
        // in one undoable step that reloads the page.
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/DateRange", dlg.Page.AnalyticsFile.DateRange);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/StartDate", dlg.Page.AnalyticsFile.StartDate);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/EndDate", dlg.Page.AnalyticsFile.EndDate);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitStartDate", dlg.Page.AnalyticsFile.SplitStartDate);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/SplitEndDate", dlg.Page.AnalyticsFile.SplitEndDate);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Pages", dlg.Page.AnalyticsFile.Pages);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/PageCategories", dlg.Page.AnalyticsFile.PageCategories);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Continents", dlg.Page.AnalyticsFile.Continents);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Countries", dlg.Page.AnalyticsFile.Countries);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Regions", dlg.Page.AnalyticsFile.Regions);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Cities", dlg.Page.AnalyticsFile.Cities);
        op.AddPropertyChange(new PropertyBag(Caller), "XmlFile/Media", dlg.Page.AnalyticsFile.Media);
        op.UndoAction += (c, e) => ReloadFromBag();
        op.DoAction += (c, e) => ReloadFromBag();
        op.Run();
        return true;
        }
      else
        return false;
    }
    #endregion

    #region OnCommand
    /// <summary>
    /// Routes each named command to its handler for both the update and run passes; GreatSelect and
    /// EdmanSelect share one handler, and any other command goes to the base.
    /// </summary>
    public override bool OnCommand(CommandContext cc)
    {
      if (cc.IsItemCommand("GreatSelect"))
        return OnGreatSelectCommand(cc);
      if (cc.IsItemCommand("EdmanSelect"))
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
