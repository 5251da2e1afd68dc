/*
 * Suggests media, geos and pages for an analytics file and lets the user adjust them before
 * writing the choices back into that file. DataFeed and AnalyticsFile must be set before
 * LoadFromBackend runs. On load, a background thread downloads the first entry date, sets default
 * date ranges, then downloads medium, geo and, unless GalsarixSelect is set, page data, and
 * refills the three grids on the UI thread after each step. Changing any of the three percentage
 * pickers rebuilds the grids, and on OK the selections are limited to four geos and four pages and
 * copied into the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class GreatSelectDialogPage : DialogPage<GreatSelectPageContent>
	{
		public DataFeed DataFeed { get; set; }
		public WebAnalyticsFile AnalyticsFile { get; set; }
		protected UIMediumExtendedDataGridView MediumTable { get; set; }
		protected UIRegionExtendedDataGridView RegionTable { get; set; }
		protected UIPageOrCategoryExtendedDataGridView PageTable { get; set; }

		public GreatSelectDialogPage()
		{
			this.Title = "GreatSelect".Trademark();
			base.DialogTitle = this.Title;
			// Integer division gives a startup size of 620 by 523.
			base.StartupSize = new Size(1860 / 3, 1570 / 3);

			base.EnableScrollViewer = false;
			base.ConsoleStatusBar = base.Content._mStatusBar;

			base.InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();

			// Sets default percentages of 20 for geos, 1 for sources and 20 for pages.
			Custom.SetDefaultValue(base.Content.registry_Percent, 20);
			Custom.SetDefaultValue(base.Content.registry_SourcePercent, 1);
            Custom.SetDefaultValue(base.Content.registry_PagesPercent, 20);
            

            base.Content.registry_Percent.ItemsSource = new GreatSelectPercentageUIValueCollection();
            base.Content.registry_PagesPercent.ItemsSource = new GreatSelectPercentageUIValueCollection();
            base.Content.registry_SourcePercent.ItemsSource = new GreatSelectSourcePercentageUIValueCollection();
            base.Content.sync_DateRange.ItemsSource = new DateRangeUIValueCollection();
            base.Content.sync_SplitDateRange.ItemsSource = new DateRangeUIValueCollection(false, true);

			this.MediumTable = new UIMediumExtendedDataGridView();
            this.RegionTable = new UIRegionExtendedDataGridView("Geo");
            this.PageTable = new UIPageOrCategoryExtendedDataGridView("Page/Category");
            this.Content._mSplitter.Children.Add(this.MediumTable);
			this.Content._mSplitter.Children.Add(this.RegionTable);
            this.Content._mSplitter.Children.Add(this.PageTable);
            // The three grids are added before MorphIntoSplitter, so the splitter is built from
            // all three children.
            this.Content._mSplitter.MorphIntoSplitter();
		}

		public override void LoadFromBackend()
		{
			base.LoadFromBackend();

			base.StartBackgroundThread(delegate()
			{
				// Swaps the DataFeed's context for this page's background context so the feed
				// reports status here, and the finally block restores the saved context even when
				// loading throws.
				var c = DataFeed.ExecContext;
				try
				{
					DataFeed.ExecContext = this.BackgroundContext;
					DataFeed.ExecContext.PresetStatusBar = this;

					this.TryGreatSelectData(this.AnalyticsFile);
				}
				finally
				{
					DataFeed.ExecContext = c;
				}
			});
        }


        /// <summary>
        /// Returns true when every step succeeds; any exception stops the remaining steps and
        /// returns false, showing a message unless the page is aborting.
        /// </summary>
        public bool TryGreatSelectData(WebAnalyticsFile file)
        {
            var a = DataFeed;

            try
            {

                a.TryDownloadFirstEntry( file );

                //Default ranges
                if (file.GranularityType == GranularityType.Day)
                {
                    a.SplitDateRangeOfInterest = DateRange.Yesterday;
                }
                else if (file.GranularityType == GranularityType.Day)
                {
                    a.SplitDateRangeOfInterest = DateRange.Yesterday;
                }
                else if (file.GranularityType == GranularityType.Week)
                {
                    a.SplitDateRangeOfInterest = DateRange.Previous7DaysFromYesterday;
                }
                else if (file.GranularityType == GranularityType.Month)
                {
                    a.SplitDateRangeOfInterest = DateRange.Previous6Months;
                }

                {
                    // The main range defaults to Last2Years starting at the first entry date with
                    // an open end, and GalsarixSelect replaces the range with one found by
                    // FindSmartString.
                    a.DateRangeOfInterest = DateRange.Last2Years;

                    a.StartDateOfInterest = a.FirstEntryDate;
                    a.EndDateOfInterest = null;

                    if (DataFeed.GalsarixSelect) { a.DateRangeOfInterest = TestPeriodCollection.Default.FindSmartString("2009"); }
                }

                // Pushes the chosen date ranges into the file and refreshes the dialog on the UI
                // thread before the downloads start.
                Dispatcher.Invoke(delegate { this.LoadData(); });


                {
                    // Each TryDownload call reports failure by returning false, so its
                    // LastException is rethrown to reach the catch block and skip the later steps.
                    if (!a.TryDownloadMediumData(OverTime.EntireRange, file, true))
                        throw a.LastException;
                    Dispatcher.Invoke(delegate { this.MediumTable.Table.ItemsSource = this.GetAllMedia(); });

                    {
                        if (!a.TryDownloadGeoData(OverTime.EntireRange, file, true))
                            throw a.LastException;
                        Dispatcher.Invoke(delegate { this.RegionTable.Table.ItemsSource = this.GetAllRegions(); });
                    }

                    //Skip the page step in this selection mode
                    if (!DataFeed.GalsarixSelect)
                    {
                        if (!a.TryDownloadPageData(OverTime.EntireRange, file, true))
                            throw a.LastException;
                        Dispatcher.Invoke(delegate { this.PageTable.Table.ItemsSource = this.GetAllPages(); });
                    }

                }

            }
            catch (Exception ex)
            {
                if (!Aborting)
                {
                    Dispatcher.Invoke(delegate
                    {
                        UM.Format("Could not load the data. {0}".Fmt(ex.Message));
                        UM.ConfirmOK();
                    });
                }
                return false;
            }

            return true;
        }

		protected override void OnBackgroundThreadFinished()
		{
			base.OnBackgroundThreadFinished();
		}
		

		protected void LoadData()
		{
			// The split range is always copied, while the main range and its start and end dates
			// are copied only when DataFeed has a range of interest.
			AnalyticsFile.SplitDateRange = DataFeed.SplitDateRangeOfInterest;
			if (DataFeed.DateRangeOfInterest.HasValue)
			{
				AnalyticsFile.DateRange = DataFeed.DateRangeOfInterest.Value;
				AnalyticsFile.StartDate = DataFeed.StartDateOfInterest;
				AnalyticsFile.EndDate = DataFeed.EndDateOfInterest;
			}			

			base.ReloadFromBag();

			base.Content._mHead.Text = "{0} made these choices:".Fmt("GreatSelect".Trademark());

			// These are lazy iterators, so each time a grid enumerates them the DataFeed lookups
			// and selection counters start over.
			this.MediumTable.Table.ItemsSource = this.GetAllMedia();
			this.RegionTable.Table.ItemsSource = this.GetAllRegions();
			this.PageTable.Table.ItemsSource = this.GetAllPages();
		}

		protected IEnumerable<UIMedium> GetAllMedia()
		{
			int pct = base.Content.registry_SourcePercent.GetControlInt(1);

			// Every medium returned is marked selected.
			foreach (var p in DataFeed.GetMediaOfInterest(base.Content.registry_SourcePercent.GetControlInt(pct)))
			{
				var n = new UIMedium(p);

                n.IsSelected = true;

				yield return n;
			}
		}

		protected IEnumerable<UIRegion> GetAllRegions()
		{
			int pct = base.Content.registry_Percent.GetControlInt(1);

            // One counter is shared across continents, countries, regions and cities, so only the
            // first four items overall are preselected; with 2 continents and 5 countries, both
            // continents and the first 2 countries are selected.
            int max = 4;

            foreach (var n in
				from p in DataFeed.GetContintentsOfInterest(pct) select new UIRegion(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }

			foreach (var n in
				from p in DataFeed.GetCountriesOfInterest(pct) select new UIRegion(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }

			foreach (var n in
				from p in DataFeed.GetRegionsOfInterest(pct) select new UIRegion(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }

			foreach (var n in
				from p in DataFeed.GetCitiesOfInterest(pct) select new UIRegion(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }
        }

		protected IEnumerable<UIPageOrCategory> GetAllPages()
		{

            int p = base.Content.registry_PagesPercent.GetControlInt(1);

            // Pages are listed before categories, so the first four pages take the preselection
            // before any category does.
            int max = 4;

            foreach (var n in DataFeed.GetPagesOfInterest(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }

            foreach (var n in DataFeed.GetCategoriesOfInterest(p))
            {
                n.IsSelected = max-- > 0;
                yield return n;
            }
        }

		public override bool ValidateInput()
		{
            // Rejecting more than four geos or pages shows a message and returns false so the
            // dialog stays open with nothing written to the file.
            if (this.RegionTable.GetSelected().Count() > 4)
            {
                UM.Format("You can only select up to 4 geos");
                UM.ConfirmOK();
                return false;
            }

            if (this.PageTable.GetSelected().Count() > 4)
            {
                UM.Format("You can only select up to 4 pages");
                UM.ConfirmOK();
                return false;
            }

            // Selections are split by type so that each list in the file receives only its own
            // kind.
            AnalyticsFile.Continents = this.RegionTable.GetSelected(UIRegion.RegionType.Continent);
			AnalyticsFile.Countries = this.RegionTable.GetSelected(UIRegion.RegionType.Country);
			AnalyticsFile.Regions = this.RegionTable.GetSelected(UIRegion.RegionType.Region);
			AnalyticsFile.Cities = this.RegionTable.GetSelected(UIRegion.RegionType.City);

			AnalyticsFile.Pages = this.PageTable.GetSelected(QueryPath.Type.Page);
			AnalyticsFile.PageCategories = this.PageTable.GetSelected(QueryPath.Type.Category);

			// Every selected medium is copied, since media have no count limit.
			AnalyticsFile.Media = this.MediumTable.GetSelected();

			return base.ValidateInput();
		}

		protected override void CheckRefreshStatus()
		{
			// While a background thread exists, the busy indicator is shown and the property and
			// bottom areas are disabled.
			base.Content._mBackground.SetVisible(this.BackgroundThread != null);
			base.Content._mProps.IsEnabled = this.BackgroundThread == null;
			base.Content._mBottom.IsEnabled = this.BackgroundThread == null;

			base.CheckRefreshStatus();
		}

		protected override void OnInputChanged(object c)
		{
			// Any change to one of the three percentage pickers rebuilds all grids through
			// LoadData, which also copies the date ranges into the file again.
			if (c == base.Content.registry_SourcePercent) { this.LoadData(); }
            if (c == base.Content.registry_PagesPercent) { this.LoadData(); }
            if (c == base.Content.registry_Percent) { this.LoadData(); }

			var daterange = base.Content.sync_DateRange.GetControlEnum<DateRange>();
			// The start date is editable for Custom or RangeOf2Weeks, and the end date only for
			// Custom; the split range follows the same rule.
			base.Content.sync_StartDate.IsEnabled = daterange == DateRange.Custom || daterange == DateRange.RangeOf2Weeks;
			base.Content.sync_EndDate.IsEnabled = daterange == DateRange.Custom;

			var splitdaterange = base.Content.sync_SplitDateRange.GetControlEnum<DateRange>();
			base.Content.sync_SplitStartDate.IsEnabled = splitdaterange == DateRange.Custom || splitdaterange == DateRange.RangeOf2Weeks;
			base.Content.sync_SplitEndDate.IsEnabled = splitdaterange == DateRange.Custom;

			base.OnInputChanged(c);
		}

		public override bool OnCommand(CommandContext cc)
		{

			return base.OnCommand(cc);
		}
	}
}
