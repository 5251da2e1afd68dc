/*
 * Builds report sections on cities, operating systems, languages and weekdays from Google
 * Analytics queries, and supplies the sets of visit-frequency queries. Each Add method opens a
 * section slide and stops early if the section is switched off or the split check fails. Otherwise
 * it downloads a main table and an optional split table, merges them into one ReportTable with
 * counts and percentages, and adds a chart and a table. Tooltip topics are loaded once, on the
 * first LoadTopic call. The timer methods yield their query builders lazily, so each enumeration
 * creates new builders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using IChartType = BELRIDOR.ChartLibrary.CustomChart.ChartType;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T :
		WebAnalyticsFile
	{

		#region Loading

		/// <summary>
		/// Folder searched first for a local tooltips document in non-release builds; LoadTopic
		/// falls back to the embedded resource when the file is absent.
		/// </summary>
		const string kHelpFolder = "C:\\TELDEDOR";

		protected virtual string TooltipsDocument { get { return "AnalyticsToolTips.xaml"; } }

		/// <summary>
		/// Built from TooltipsDocument, so a subclass that overrides the document name changes both
		/// this embedded path and the local path tried in LoadTopic.
		/// </summary>
		protected virtual IUrl TooltipsPath
		{
			get
			{
				return new Url(
					"embedded:BELRIDOR.WebAnalyticsUILibrary/Help/{0}".Fmt(TooltipsDocument));
			}
		}

		/// <summary>
		/// Stays null until the first LoadTopic call creates and fills it; later calls reuse it.
		/// </summary>
		ToolTipManager _mTopicManager = null;

		protected FlowDocument LoadTopic(string id)
		{
			if(_mTopicManager == null)
			{
				DateTime begin = DateTime.Now;

				ExecContext.LogTraceLine("Loading explanations and descriptions".Ellipses());

				_mTopicManager = new ToolTipManager();

				// Same document name as the embedded resource, but under the local help folder and
				// with its extension switched to docx.
				IUrl loadPath = new Url(
					"{0}\\{1}".Fmt(kHelpFolder, TooltipsDocument)).ToExtension("docx");

				// Release builds always read the embedded resource; other builds prefer the local
				// file when it exists, so tooltip text can be edited without rebuilding.
				if(GlobalVariables.ReleaseStatus != ReleaseStatus.Release && loadPath.DoesFileExist())
				{
					_mTopicManager.LoadTopics(loadPath);
				}
				else
				{
					_mTopicManager.LoadTopics(TooltipsPath);
				}

				// Runs once, after the topics are loaded from whichever source was picked.
				_mTopicManager.LoadSources();

				DateTime end = DateTime.Now; 

				ExecContext.LogTraceLine(
					"Done loading explanations and descriptions ({0})".Fmt(
					(end-begin).ToPrettyString()));
			}

			// Every lookup, including the first, goes through the single cached manager.
			return _mTopicManager.LoadTopic(id);
		}

		#endregion


		#region Precomposers

		protected bool AutoPrefixDescriptions { get; set; }

		protected bool AutoPrefixExplanations { get; set; }

		protected bool AutoPrefixConditionBlocks { get; set; }

		protected bool HasSectionExplanation { get; set; }

		protected bool HasSectionDescription { get; set; }

		string _mCurrentSection;

		#endregion


		#region Table Load

		/// <summary>
		/// Each geographic level keeps a main table and a matching split table; the split one may
		/// be null when there is no split.
		/// </summary>
		protected ReportTable _mContinents;
		protected ReportTable _mContinentsForSplit;

		protected ReportTable _mCountries;
		protected ReportTable _mCountriesForSplit;

		protected ReportTable _mRegions;
		protected ReportTable _mRegionsForSplit;

		protected ReportTable _mCities;
		protected ReportTable _mCitiesForSplit;

		protected List<string> _mTimeRangeIntervals;

		protected bool _mDidRemoveWeek53;

		protected void AddCities(string section)
		{
			if(!AnalyticsFile.IncludeSectionCities) return;

			string heading = "{0} Cities".Fmt(section);

			OpenSectionSlide(heading);

			// load actual data table from ga if no
			// table has been discovered or loaded in
			// the add Geo
			if(AnalyticsFile.ReportSheet == null)
			{
				// Downloads only when there is no report sheet; a failed download returns after
				// the heading slide has already been opened.
				if(!DownloadCitiesData()) return;
			}


			AddGeo(
				 _mCities, _mCitiesForSplit, "Cities", "City", "ga:city",
				 AnalyticsFile.CitiesComputedChartType);
		}

		bool DownloadCitiesData()
		{
			// Cached: once the cities tables are loaded, later calls reuse them without another
			// query.
			if(_mCities != null) return true;

			string qstring = "dimensions=ga:city&metrics=ga:visits";

			QueryBuilder qb = new QueryBuilder(qstring);

			// Caps the rows, ranked by visits, at the file's NumberOfObservations.
			qb.SetMaxNumberOfObservations("ga:visits", AnalyticsFile.NumberOfObservations);

			ReportTable table;
			ReportTable tablesplit;

			DownloadTablesForGeoSections(qb.ToString(), out table, out tablesplit, "Cities");

			_mCities = table;
			_mCitiesForSplit = tablesplit;

			// Success depends only on the main table; the split table may still be null.
			return _mCities != null;
		}

		/// <summary>
		/// Builds one wide table with a percent column named "&lt;medium&gt;%" for each medium,
		/// then a count column for each medium. It then downloads one visits table per medium,
		/// filtered to that medium and sorted by the dimension. For media A and B the columns are
		/// A%, B%, A, B.
		/// </summary>
		void AddStandardsVisitsPerSource(string section, string heading, string dim)
		{
			var table = CreateStandardVisitsTable("{0} per Source".Fmt(heading), dim);

			table.DefaultColumnWidth = "100px";

			var sources = new ReportTableSet();

			var dataColumns1 = new StringList();
			var dataColumns2 = new StringList();

			foreach (var medium in AnalyticsFile.QueryMediaWithROS)
			{
				var name = medium.UIName;

				var name1 = name + "%";
				var name2 = ToPercent(name);

				table.AddDataColumn<double>(name1, name2);

				table.DataSerieTitles[name1] = name;

				dataColumns1.Add(name1);
			}

			foreach (var medium in AnalyticsFile.QueryMediaWithROS)
			{
				table.AddDataColumn<int>(medium.UIName, ToCount(medium.UIName));

				dataColumns2.Add(medium.UIName);
			}

			foreach (var medium in AnalyticsFile.QueryMediaWithROS)
			{
				var mediumName = medium.UIName;

				var q = GetQuery("");

				q.SetMediumFilter(medium);
				q.SetSingleDimension(dim);
				q.SetMetrics("ga:visits");
				q.SetSort(SortOrder.Ascending, dim);

				var tablename = "{0} - Source - {1}".Fmt(heading, mediumName);

				var t = DownloadTable(q.ToString(), mediumName, tablename, medium.Name);

				sources.Add(t);
			}

			// Replaces the default series with the percent columns only, so charts plot shares;
			// OutDataColumns1/2 keep the percent and count groups apart.
			table.DataSeries.Clear();

			table.DataSeries.AddRange(dataColumns1);

			table.OutDataColumns1 = new StringList(dataColumns1);
			table.OutDataColumns2 = new StringList(dataColumns2);

			AddStandardVisits(section, heading, dim, table, sources);
		}

		protected void AddOperatingSystems(string section)
		{
			if(!AnalyticsFile.IncludeSectionOperatingSystems) return;

			const string title = "Operating systems";
			const string dimCol = "OperatingSystem";
			const string dimColUI = "Operating System";
			const string dim = "ga:operatingSystem";

			AddStandardVisitsTable(section, title, dimCol, dimColUI, dim);
		}


		protected void AddStandardVisitsTable(
			string section, string title,
			string dimCol, string dimColUI,
			string dim)
		{
			string heading = "{0} {1}".Fmt(section, title);

			OpenSectionSlide(heading);

			// Stops after opening the slide when the split setup is not usable for non-page
			// sections.
			if(!CheckNonPagesSplit()) return;

			string dataColumn = "ga:visits";

			var q = GetRawQueryWithPrimaryDates("");

			q.SetSingleDimension(dim);
			q.SetMetrics(dataColumn);
			q.SetMaxNumberOfObservations(dataColumn, AnalyticsFile.NumberOfObservations);

			ReportTable table;
			ReportTable tablesplit;

			DownloadTables(q.ToString(), out table, out tablesplit, title);

			var dic = new Dictionary<string, string>();
			var dicVisits = new Dictionary<string, int>();

			// Dimension values are lower-cased and then passed through ToCap, so "Windows" with 10
			// visits and "WINDOWS" with 5 become one key with 15.
			foreach (var row in table.DataRows)
			{
				var value = row.Field<string>(dim);

				// Rows with no dimension value are skipped, not counted under a blank key.
				if(value.IsNull()) continue;

				value = value.ToLower().ToCap();

				var visits = row.Field<int>(dataColumn);

				dicVisits[value] = (dicVisits.ContainsKey(value) ? dicVisits[value] : 0) + visits;

				// dic collects the union of values from both tables, so a value seen only in the
				// split still gets a row, with 0 main visits.
				dic[value] = value;
			}

			var dicVisitsForSplit = new Dictionary<string, int>();

			if(tablesplit != null)
			{
				foreach (var row in tablesplit.DataRows)
				{
					var value = row.Field<string>(dim);

					if(value.IsNull()) continue;

					value = value.ToLower().ToCap();

					var visits = row.Field<int>(dataColumn);

					dicVisitsForSplit[value] = (dicVisitsForSplit.ContainsKey(value) ? dicVisitsForSplit[value] : 0) + visits;

					dic[value] = value;
				}
			}

			var vtable = new ReportTable(title);

			vtable.DefaultColumnWidth = "60px";
			vtable.ColumnHeaders["Visits%"] = "%";

			vtable.AddRankingColumn();

			vtable.AddDataColumn<string>(dimCol, dimColUI, "200px");

			vtable.AddDataColumn<double>("Visits%", VisitsPercentLabel, "60px");

			if(AnalyticsFile.HasSplit)
			{
				vtable.AddDataColumn<double>("Split%", SplitPercentLabel, "60px");
			}

			vtable.AddDataColumn<int>("Visits", VisitsLabel, "60px");

			if(AnalyticsFile.HasSplit)
			{
				vtable.AddDataColumn<int>("Split", SplitLabel, "60px");
			}

			SetStandardSplitHeaders(vtable);

			foreach (var item in dic.Keys)
			{
				var row = vtable.Rows.Add();

				row[dimCol] = item.GetStringValue(SharedStrings.NotSet);

				if(dicVisits.ContainsKey(item))
				{
					row["Visits"] = dicVisits[item];
				}
				else
				{
					row["Visits"] = 0;
				}

				if(AnalyticsFile.HasSplit)
				{
					if(dicVisitsForSplit.ContainsKey(item))
					{
						row["Split"] = dicVisitsForSplit[item];
					}
					else
					{
						row["Split"] = 0;
					}
				}
			}

			// Sorts by visits descending, with ties broken alphabetically by the dimension; the
			// ranking is assigned after this so that ranks follow the sorted order.
			vtable.Sort("Visits DESC, {0}".Fmt(dimCol));

			vtable.SetRankingColumn();

			// Percentages are computed from the filled counts before the grand total row is added.
			vtable.SetPercentColumn(vtable.Columns["Visits"], "Visits%");

			if(AnalyticsFile.HasSplit)
			{
				vtable.SetPercentColumn(vtable.Columns["Split"], "Split%");
			}

			vtable.TotalRowLabelColumn = dimCol;

			vtable.AddGrandTotalRow();

			// Shows at most NumberOfObservations rows; with 40 rows and a limit of 25, 25 are
			// output.
			vtable.MaxOutputCount = Math.Min(
				vtable.ProperDataRows.Count(),
				AnalyticsFile.NumberOfObservations);

			var dataColumns1 = new StringList();

			dataColumns1.Add("Visits%");

			if(AnalyticsFile.HasSplit)
			{
				dataColumns1.Add("Split%");
			}

			var chart1 = new CustomChart();

			chart1.MaxDataCount       = vtable.MaxOutputCount;
			chart1.DataAxisTitle      = "Visits (in %)";
			chart1.DataAxisMinimum    = 0;
			chart1.DataAxisMaximum    = 100;


		chart1.Type               = AnalyticsFile.DefaultChartType;
		// dataColumns1 holds at most two series here, so the chart labels always come from the
		// dimension column.
		chart1.LabelsColumn       = (chart1.Type == IChartType.Bar) || (dataColumns1.Count <= 8) ? dimCol : "Ranking";
		chart1.Width              = ChartWidth;
		chart1.Height             = ChartHeight;
		chart1.Series             = dataColumns1;
		chart1.SerieTitles        = vtable.DataSerieTitles;
		chart1.DataTable          = vtable;

		AddChart(chart1, ChartSuffix.SplitInfo);

		AddSlideTable(vtable);
	}

	protected void AddLanguages(string section)
	{
		if(!AnalyticsFile.IncludeSectionLanguages) return;

		const string title = "User Language";
		const string dimCol = "Language";
		const string dimColUI = "Language";
		const string dim = "ga:language";

		AddStandardVisitsTable(section, title, dimCol, dimColUI, dim);
	}

	protected void AddWeekdays(string section)
	{
		string heading = "{0} Weekdays".Fmt(section);

		OpenSectionSlide(heading);

		if(!CheckNonPagesSplit()) return;

		ReportTable pages = null;
		ReportTable split = null;

		// Daily visits are downloaded only when there is no report sheet; with a sheet, pages and
		// split stay null and the table comes from LoadSheetTable.
		if(AnalyticsFile.ReportSheet == null)
		{
			string qstring = "dimensions=ga:date&metrics=ga:visits";

			var q = new QueryBuilder(qstring);

			if(!DownloadTables(q.ToString(), out pages, out split, "Weekdays")) return;
		}

		var table2 = new ReportTable("Weekdays");

		// Builds the table by hand only when no sheet table could be loaded.
		if(!LoadSheetTable(table2))
		{
			table2.AddLabelsColumn("Weekday", "Weekday", "80px");

			table2.AddDataColumn<double>("Visits%", VisitsPercentLabel, "60px");

			if(split != null)
			{
				table2.AddDataColumn<double>("Split%", SplitPercentLabel, "60px");
			}

			table2.AddDataColumn<int>("Visits", VisitsLabel, "60px");

			if(split != null)
			{
				table2.AddDataColumn<int>("Split", SplitLabel, "60px");
			}

			// Both percent columns get zero decimals; the Split% entry is set even when that
			// column is absent.
			table2.ColumnDecimalCounts["Visits%"] = 0;
			table2.ColumnDecimalCounts["Split%"] = 0;

			table2.DataSeries.Clear();

			table2.DataSeries.Add("Visits%");
			if(split != null)
			{
				table2.DataSeries.Add("Split%");
			}

			// Fixed Monday-first order, so rows always run Monday to Sunday regardless of the
			// data.
			foreach (var day in new[]
				{ DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
					DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday })
			{
				var dayOfWeek = day;

				var r = table2.Rows.Add();

				r["Weekday"] = "{0}".Fmt(dayOfWeek);

				// Sums visits over every date that falls on this weekday; a 28-day range
				// contributes four dates to each row.
				r["Visits"] =
						pages.DataRows
						.Where(p => HasWeekday(p.Field<string>("ga:date"), dayOfWeek))
						.Sum(p => p.Field<int>("ga:visits"));

				if(split != null)
				{
					r["Split"] =
							split.DataRows
							.Where(p => HasWeekday(p.Field<string>("ga:date"), dayOfWeek))
							.Sum(p => p.Field<int>("ga:visits"));
				}
			}



			table2.SetPercentColumn("Visits", "Visits%");

			if(split != null)
			{
				table2.SetPercentColumn("Split", "Split%");
			}

			// With a split, the main columns are relabelled with the base name so they can be told
			// apart from the split columns.
			if(split != null)
			{
				table2.ColumnHeaders["Visits%"] = ToPercent(AnalyticsFile.UIBaseName);
				table2.ColumnHeaders["Visits"] = ToCount(AnalyticsFile.UIBaseName);
			}

			table2.AddGrandTotalRow();

			// The chart reads this copy of the series list, so later changes to DataSeries do not
			// alter what is plotted.
			table2.AlternateDataSeries = table2.DataSeries.Clone();

			// Without a split, chi-square columns test Visits alone; with a split, Visits is
			// compared against Split.
			if(AnalyticsFile.ApplyStatistics)
			{
				if(!AnalyticsFile.HasSplit)
				{
					this.AddChiSquareColumns(table2, "Visits");
				}
				else if(AnalyticsFile.HasSplit)
				{
					AddChiSquareColumnTo(table2, "Visits", "Split");
				}
			}
		}

		// Also covers a sheet table that loaded but cannot be charted.
		if(UnsupportedReportSheetTable) return;

		var chart = new CustomChart();

		chart.Type           = AnalyticsFile.DefaultChartType;
		chart.LabelsColumn   = table2.LabelsColumn;
		chart.EnableLegend   = true;
		chart.MaxDataCount   = table2.ProperDataRows.Count();
		chart.DataAxisTitle  = "{0} (in %)".Fmt(VisitsName);
		chart.DataAxisMinimum= 0;
		chart.DataAxisMaximum= 100;
		chart.EnableAutoBenchmark = false;
		if(AnalyticsFile.ApplyStatistics)
		{
			chart.BenchmarkValue = 14;
		}
		chart.Width          = ChartWidth;
		chart.Height         = ChartHeight;
		chart.Series         = table2.AlternateDataSeries;
		chart.SerieTitles    = table2.DataSerieTitles;
		chart.DataTable      = table2;

		AddChart(chart, ChartSuffix.SplitInfo);

		AddIntermediateTable(2, table2);
	}

		#endregion

		#region Geo Sections

		#region Europe

		ReportTableSet _mVisitorsOverTime;
		ReportTableSet _mVisitorsOverTimeSplit;

		ReportTableSet _mTimers;
		ReportTableSet _mTimersSplit;

		protected ReportTableSet _mGeoTables;

		protected IEnumerable<QueryBuilder> GetTimers()
		{
			return GetTimers(Timers.Standard);
		}

		/// <summary>
		/// Wraps GetTimers1 and adds ga:visitCount as a dimension to each query when split
		/// verification is on, so callers can check the frequency buckets.
		/// </summary>
		protected IEnumerable<QueryBuilder> GetTimers(Timers timers)
		{
			foreach (var qb in GetTimers1(timers))
			{
				if(AnalyticsFile.IncludeSplitVerificationDimensions)
				{
					qb.AddDimension("ga:visitCount");
				}

				yield return qb;
			}
		}

		/// <summary>
		/// Yields named queries by visit-frequency bucket. The default mode starts with Bouncers
		/// and OneTimers (visitCount==1 with pageDepth!=1), FirstTimers mode starts with
		/// visitCount==1 only, and WithTwoTimersAndUp adds nothing before the shared tail. Every
		/// mode then yields TwoTimers, ThreetoNiners and TenPlusers, so the standard mode yields
		/// five queries.
		/// </summary>
		IEnumerable<QueryBuilder> GetTimers1(Timers timers)
		{
			if(timers == Timers.WithFirstTimers)
			{
				var qstring = "filters=;ga:visitCount%3D%3D1";

				var qb = GetQuery(qstring);

				qb.Name = "FirstTimers";

				yield return qb;
			}
			else if(timers == Timers.WithTwoTimersAndUp)
			{

			}
			else
			{
				{
					var qb = GetQuery("");

					qb.SetBouncers(FilterType.Include);

					qb.Name = "Bouncers";

					yield return qb;
				}

				var qstring = "filters=;ga:visitCount%3D%3D1;ga:pageDepth!%3D1";

				{
					var qb = GetQuery(qstring);

					qb.Name = "OneTimers";

					yield return qb;
				}
			}

			var qstring2 = "filters=;ga:visitCount%3D%3D2";

			{
				var qb = GetQuery(qstring2);

				qb.Name = "TwoTimers";

				yield return qb;
			}

			{
				var qb = GetQuery("");

				qb.SetThreeToNiners(FilterType.Include);

				qb.Name = "ThreetoNiners";

				yield return qb;
			}

			{
				var qb = GetQuery("");

				qb.SetTenPlusers(FilterType.Include);

				qb.Name = "TenPlusers";

				yield return qb;
			}
		}

		protected IEnumerable<QueryBuilder> GetTimersPerMedium(QueryMedium medium, OverTime overtime, RestOfMode ropmode)
		{
			return GetTimersPerMedium(medium, overtime, ropmode, null);
		}

		/// <summary>
		/// Applies metrics to each standard timer query, restricts it to one medium, then applies
		/// the over-time and rest-of settings in that order. A null metrics list becomes visits,
		/// time on site and pageviews.
		/// </summary>
		protected IEnumerable<QueryBuilder> GetTimersPerMedium(QueryMedium medium, OverTime overtime, RestOfMode ropmode, IEnumerable<string> metrics)
		{
			if(metrics == null)
			{
				metrics = new[] {
						"ga:visits", "ga:timeOnSite", "ga:pageviews" };
			}
			foreach (var qb in GetTimers())
			{
				if(metrics != null)
				{
					qb.SetMetrics(metrics);
				}
				else
				{
					qb.SetStandardMetrics();
				}

				// The medium is removed as a dimension and added back only for split verification;
				// the medium filter below restricts the rows either way.
				qb.RemoveDimension("ga:medium");

				if(AnalyticsFile.IncludeSplitVerificationDimensions)
				{
					qb.AddDimension("ga:medium");
				}

				qb.SetMediumFilter(medium);

				SetOverTime(qb, overtime);

				SetRestOf(qb, ropmode);

				yield return qb;
			}
		}

		protected abstract void ComposeReport1();
		protected abstract int GetSectionCount();

		#endregion

		#endregion

	}

}
