/*
 * Builds analytics reports: the constructor picks a report writer by report type, loads the
 * stylesheet resources it uses, gives the composer, data feed and writer one shared exec context,
 * and seeds the date stacks with the file's computed date span. Report sections run through Do,
 * which marks the feed's current section and, when the file allows it, turns an exception into a
 * failure note in the report instead of stopping. The helpers build visits tables per category
 * path and per geo over time, with percent tables, charts, t-tests and correlations. Chi-square
 * helpers compare observed values with expected ones, row by row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;

using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public abstract partial class ReportComposerBase<T> : DisposableController, IReportComposer
		where T : WebAnalyticsFile
	{
		#region Properties

		public GenerationType GenerationType { get; set; }
		public ReportWriter Writer { get; set; }
		public T AnalyticsFile { get; set; }
		public DataFeed DataFeed { get; set; }
		public ReportType ReportType { get; set; }

		public double ChartWidth { get; set; }
		public double ChartHeight { get; set; }

		public DateTime StartTime { get; private set; }
		public DateTime EndTime { get; private set; }
		public TimeSpan ComposeTime { get; private set; }

		public int BadTableCount { get; private set; }

		public IEnumerable<ReportTable> GeneratedTables { get { return _mGeneratedTables; } }

		/// <summary>
		/// Follows the analytics file's UseUnsafeCategoryFilters flag on every read: true gives
		/// Unsafe, false gives Safe.
		/// </summary>
		public CategoryFilter CategoryFilterMode
		{
			get { return AnalyticsFile.UseUnsafeCategoryFilters ? CategoryFilter.Unsafe : CategoryFilter.Safe; }
		}

		#endregion

		#region Private fields

		private Dictionary<string, DateTimeSpan> _mSectionTimes = new Dictionary<string, DateTimeSpan>();
		private List<string> _mSectionOrder = new List<string>();
		private List<ReportTable> _mDelayedIntermediateTables = new List<ReportTable>();

		protected List<ReportTable> _mRawTables = new List<ReportTable>();
		protected List<ReportTable> _mGeneratedTables = new List<ReportTable>();
		protected Dictionary<string, ReportTable> _mTableCache = new Dictionary<string, ReportTable>();

		protected ReportTableSet _mPages = new ReportTableSet();
		protected ReportTableSet _mPageCategories = new ReportTableSet();

		/// <summary>
		/// The constructor pushes the file's computed span start and end, so each of these two
		/// stacks holds one entry after construction.
		/// </summary>
		private Stack<DateTime> _mStartDateStack = new Stack<DateTime>();
		private Stack<DateTime> _mEndDateStack = new Stack<DateTime>();
		
		/// <summary>
		/// These raw stacks get nothing from the constructor and start out empty.
		/// </summary>
		private Stack<DateTime> _mRawStartDateStack = new Stack<DateTime>();
		private Stack<DateTime> _mRawEndDateStack = new Stack<DateTime>();

		protected string VisitTypesColumnWidth = "110px";
		protected Dictionary<string, List<ReportTable>> _mZipTables = new Dictionary<string, List<ReportTable>>();

		#endregion

		#region Constructor

		/// <summary>
		/// Only the report types handled in the switch get a writer. The code after it dereferences
		/// wr, so construction needs one of those types.
		/// </summary>
		public ReportComposerBase(ExecContext exe, ReportType t, IUrl target, T afile, DataFeed feed)
		{
			// Both writer kinds below get this resource file, loaded from the analytics file's
			// stylesheet.
			var resfile = new XamlResourceFile();
			resfile.Load(afile.Stylesheet);

			ReportWriter wr = null;

			switch (t)
			{
				case ReportType.Xps:
				case ReportType.Xaml:
				case ReportType.Pdf:
				case ReportType.Word:
					// One XAML writer serves XPS, XAML, PDF and Word output. Headings link to the
					// table of contents only when the file includes one.
					wr = new XamlReportWriter() { ResourceFile = resfile, TargetUrl = target, AutoLinkHeadingsToTOC = afile.IncludeToc };
					break;
				case ReportType.PowerPoint:
					// The template is opened after the resource file and target are set, and the
					// image DPI comes from the analytics file.
					wr = new PowerPointReportWriter()
					{
						ResourceFile = resfile,
						TargetUrl = target,
					};

					((PowerPointReportWriter)wr).OpenTemplate();
					((PowerPointReportWriter)wr).ImageDpi = afile.PowerPointImageDpi;
					break;
				case ReportType.Spreadsheet:
					// As with PowerPoint, the template opens once the writer's properties are set.
					// Roundtrip info follows the file's setting.
					wr = new SpreadsheetReportWriter()
						{
							ResourceFile = resfile,
							TargetUrl = target,
						};

					((SpreadsheetReportWriter)wr).OpenTemplate();
					((SpreadsheetReportWriter)wr).WriteRoundtripInfo = afile.IncludeSpreadsheetRoundtripInfo;
					break;
			}

			// Without IncludeWebSiteAddress the writer keeps its own HyperlinkRoot.
			if (afile.IncludeWebSiteAddress)
				wr.HyperlinkRoot = afile.WebSiteAddress;

			// The chained assignment gives the composer, the feed and the writer the same exec
			// context object.
			base.ExecContext = feed.ExecContext = wr.ExecContext = exe;

			ReportType = t;

			Writer = wr;
			AnalyticsFile = afile;
			DataFeed = feed;

			// Chart sizes are copied once here. Later changes to ChartWidth or ChartHeight affect
			// only this composer.
			ChartWidth = afile.ComputedChartWidth;
			ChartHeight = afile.ComputedChartHeight;

			_mStartDateStack.Push(afile.ComputedDateSpan.Start);
			_mEndDateStack.Push(afile.ComputedDateSpan.End);
		}

		#endregion

		#region DisposableController

		/// <summary>
		/// The writer is disposed before the base clean-up runs.
		/// </summary>
		protected override void Clear()
		{
			if (this.Writer != null)
				this.Writer.Dispose();

			base.Clear();
		}

		#endregion

		#region Convenience methods

		/// <summary>
		/// Runs one report section. It returns true on success and false when a failure was written
		/// into the report. With ContinueOnErrors off, the exception propagates after the section
		/// is restored.
		/// </summary>
		protected bool Do(string section, Action a)
		{
			// The section active before the call is kept so that nested calls restore it in the
			// finally block.
			var oldsection = this.DataFeed.CurrentSection;

			try
			{
				// Feed downloads made inside the action run under this section name.
				this.DataFeed.CurrentSection = section;

				a();

				return true;

				// Allow some failures, so long as we can continue
			}
			catch (Exception e)
			{
				// A bare throw keeps the original stack trace.
				if (!this.AnalyticsFile.ContinueOnErrors)
					throw;

				System.Media.SystemSounds.Exclamation.Play();

				var quote = section.Quote();
				var msg = ("Note: Section {0} failed: {1}").Fmt(quote, e.Message.Quote());

				this.ExecContext.LogWarningLine(msg);

				// The failure is written into the report itself: a heading, the message, any inner
				// message and the stack trace, then an empty paragraph as a spacer.
				this.Writer.AddHeading3(("Section {0} failed:").Fmt(quote));
				this.Writer.AddParagraph(("Exception message: {0}").Fmt(e.Message));

				if (e.InnerException != null)
					this.Writer.AddParagraph(("Exception inner message: {0}").Fmt(e.InnerException.Message));

				this.Writer.AddParagraph(("Stack trace:"));
				this.Writer.AddParagraph((e.StackTrace));
				this.Writer.AddParagraph((""));

				return false;
			}
			finally
			{
				// Runs on success, on swallowed failure and on rethrow alike, so the feed never
				// keeps the failed section name.
				this.DataFeed.CurrentSection = oldsection;
			}
		}

		/// <summary>
		/// Makes one download per query from GetTimesOfVisits, each with time dimensions, the path
		/// filter and the given metrics. The page title for the path is stored on every resulting
		/// table.
		/// </summary>
		protected ReportTableSet DownloadTimesOfVisitsDataForPath(QueryPath path, params string[] metrics)
		{
			var set = new ReportTableSet();

			foreach (QueryBuilder qb in GetTimesOfVisits())
			{
				AddTimeDimensions(qb);
				AddTimeDimensionsForStatistics(qb);

				qb.SetQueryPathFilter(path);
				qb.SetMetrics(metrics);

				if (this.AnalyticsFile.IncludeSplitVerificationDimensions)
				{
					qb.AddDimension("ga:visitCount");
					qb.AddDimension("ga:pageDepth");
				}

				// For example, a query named "Hours" on path "/a" gives the title "Hours - /a".
				var title = qb.Name + " - " + path.ToString();
				var tab = this.DataFeed.DownloadDataTable(qb.ToString(), qb.Name, title);

				set.Add(tab);

				var pagetitle = DownloadTitle(path);
				tab.Properties["ga:pageTitle"] = pagetitle;
			}

			return set;
		}

		/// <summary>
		/// Like the two helpers below, this one returns early unless its include flag is set. It
		/// then passes a heading, split name, legend text and GA dimension to
		/// AddStandardVisitsTable.
		/// </summary>
		protected void AddConnectionSpeed(string section)
		{
			if (!this.AnalyticsFile.IncludeSectionConnectionSpeeds)
				return;

			var heading = "Network Connection Speed";
			var split = "Speed";
			var leg = "Speed";
			var metric = "ga:connectionSpeed";

			AddStandardVisitsTable(section, heading, split, leg, metric);
		}

		protected void AddColorDepths(string section)
		{
			if (!this.AnalyticsFile.IncludeSectionColorDepths)
				return;

			var heading = "Computer Screen Color Depth";
			var split = "ColorDepth";
			var leg = "Color Depth";
			var metric = "ga:screenColors";

			AddStandardVisitsTable(section, heading, split, leg, metric);
		}

		protected void AddScreenResolutions(string section)
		{
			if (!this.AnalyticsFile.IncludeSectionScreenResolutions)
				return;

			var heading = "Computer Screen Resolution";
			var split = "ScreenResolution";
			var leg = "Screen Resolution";
			var metric = "ga:screenResolution";

			AddStandardVisitsTable(section, heading, split, leg, metric);
		}

		/// <summary>
		/// Three passes over PageCategoryPathsWithROP must produce the same names in the same
		/// order. That way each percent column, count column and downloaded table for a path share
		/// one name.
		/// </summary>
		private void AddStandardsVisitsPerPath(string section, string heading, string dim)
		{
			// Nothing is added when PageCategoryPaths is empty, even though the loops use
			// PageCategoryPathsWithROP.
			if (this.AnalyticsFile.PageCategoryPaths.Count() == 0)
				return;

			AddCategoryLegend(("Legend - {0} per Category").Fmt(heading));

			var tab = CreateStandardVisitsTable(("{0} per Category").Fmt(heading), dim);
			tab.DefaultColumnWidth = "100px";

			var set = new ReportTableSet();
			var percentcols = new StringList();
			var countcols = new StringList();

			int index = 1;

			foreach (QueryPath path in this.AnalyticsFile.PageCategoryPathsWithROP)
			{
				// The index advances for ROP paths too. With a ROP path second, the names run
				// "Category 1", the path text, then "Category 3".
				var name = ("Category {0}").Fmt(index.ToString());

				if (path.PathType == QueryPath.Type.ROP)
					name = path.ToString();

				// The percent column gets a "%" suffix, such as "Category 1%", while the count
				// column below is plain "Category 1".
				var col = name + "%";

				tab.AddDataColumn<double>(col, ToPercent(name));
				tab.DataSerieTitles[col] = name;
				percentcols.Add(col);

				index++;
			}

			index = 1;

			foreach (QueryPath path in this.AnalyticsFile.PageCategoryPathsWithROP)
			{
				var name = ("Category {0}").Fmt(index.ToString());

				if (path.PathType == QueryPath.Type.ROP)
					name = path.ToString();

				tab.AddDataColumn<int>(name, ToCount(name));
				countcols.Add(name);

				index++;
			}

			index = 1;

			foreach (QueryPath path in this.AnalyticsFile.PageCategoryPathsWithROP)
			{
				// Each query asks for visits on the single dimension, filtered to the path and
				// sorted ascending by that dimension.
				var query = GetQuery("");
				query.SetSingleDimension(dim);
				query.SetMetrics("ga:visits");
				query.SetQueryPathFilter(path);
				query.SetSort(SortOrder.Ascending, dim);

				var name = ("Category {0}").Fmt(index.ToString());

				if (path.PathType == QueryPath.Type.ROP)
					name = path.ToString();

				var title = ("{0} - {1}").Fmt(heading, path.ToString());
				var dt = DownloadTable(query.ToString(), name, title, null);

				set.Add(dt);

				index++;
			}

			// Only the percent columns are charted. The percent and count columns are also kept as
			// the table's two output column groups.
			tab.DataSeries.Clear();
			tab.DataSeries.AddRange(percentcols);

			tab.OutDataColumns1 = new StringList(percentcols);
			tab.OutDataColumns2 = new StringList(countcols);

			AddStandardVisits(section, heading, dim, tab, set);
		}

		protected void AddGeographicAreasOverTime(string section)
		{
			if (!this.AnalyticsFile.IncludeSectionGeographicAreasOverTime)
				return;

			var title = ("{0} Selected Geo(s) over time").Fmt(section);
			// The slide is opened before the checks, so it exists even when the method returns
			// early.
			OpenSectionSlide(title);

			if (!CheckGeos())
				return;

			// Data is downloaded only when there is no report sheet. Otherwise _mGeoTables is used
			// as it stands.
			var download = this.AnalyticsFile.ReportSheet == null;

			if (download && !DownloadGeographicAreasData())
				return;

			AddGeographicAreasOverTime(section, "", _mGeoTables, "ga:visits", null);
		}

		protected void AddGeographicAreasOverTime(string prefix, string suffix, ReportTableSet set, string metric, string normmetric)
		{
			// The nesting level is the number of dots in the prefix plus one. For example,
			// "Traffic.Geo" gives level 2, which is used when adding the intermediate tables.
			var level = prefix.ToCharArray().Count(p => p == '.') + 1;
			var intervals = _mTimeRangeIntervals;

			var unit = "visits";

			if (metric == "ga:pageviews")
				unit = "pageviews";

			var stats = this.AnalyticsFile.ApplyStatistics;

			var dt = new ReportTable(("Geo(s) over time{0}").Fmt(suffix));

			// The count table is computed from the downloaded data only when LoadSheetTable
			// returns false.
			if (!LoadSheetTable(dt))
			{
				dt.AddIndexColumn();
				dt.AddLabelsColumn("Time", this.AnalyticsFile.UIGranularity, "60px");
				dt.DefaultColumnWidth = "100px";

				foreach (ReportTable tab in set.Tables)
					dt.AddDataColumn<int>(tab.ShortTableName, ToCount(tab.ShortTableName));

				dt.AddGrandTotalColumn();

				// A TotalVisits column exists only when a normalization metric is given and
				// statistics are on.
				if (normmetric != null && stats)
					dt.AddTotalsColumn<double>("TotalVisits", ToCount("Visits"), "80px");

				foreach (string time in intervals)
				{
					var dr = dt.Rows.Add();
					dr["Time"] = time;

					int normtotal = 0;

					foreach (ReportTable tab in set.Tables)
					{
						// Each cell sums the metric over the source table's rows that match this
						// time interval.
						var value = GetRows(tab).Where(p => MatchesTime(p, time)).Sum(p => p.Field<int>(metric));
						dr[tab.ShortTableName] = value;

						if (normmetric != null)
						{
							// normtotal adds up the normalization metric across all geo tables for
							// the current interval.
							var normvalue = GetRows(tab).Where(p => MatchesTime(p, time)).Sum(p => p.Get<int>(normmetric));
							normtotal += normvalue;
						}
					}

					if (normmetric != null && stats)
						dr["TotalVisits"] = normtotal;
				}

				dt.SetGrandTotalColumn();
				dt.AddGrandTotalRow();
			}

			PrepareChartLabels(dt);

			// This check follows each PrepareChartLabels call. When it is set, the rest of the
			// output is skipped.
			if (UnsupportedReportSheetTable)
				return;

			var normcols = new StringList();

			var dtp = new ReportTable(("Geo(s) over time in %{0}").Fmt(suffix));

			if (!LoadSheetTable(dtp))
			{
				dtp.DefaultColumnWidth = "100px";
				dtp.AddIndexColumn();
				dtp.AddLabelsColumn("Time", this.AnalyticsFile.UIGranularity, "60px");

				foreach (ReportTable tab in set.Tables)
				{
					dtp.AddDataColumn<double>(tab.ShortTableName, ToPercent(tab.ShortTableName));
					dtp.ColumnDecimalCounts[tab.ShortTableName] = 0;
					dtp.DataSerieTitles[tab.ShortTableName] = tab.ShortTableName;
				}

				// Each share is the geo count divided by the row's grand total, times 100. For
				// example, 30 of 120 gives 25. A zero total gives 0.
				foreach (DataRow dr in dt.ProperDataRows)
				{
					var drn = dtp.Rows.Add();
					drn["Time"] = dr["Time"];

					foreach (DataColumn dc in dtp.DataColumns)
					{
						var value = dr.Field<int>(dc.ColumnName);
						var total = dr.Field<double>(dt.GrandTotalColumn);
						var share = total > 0 ? value / total : 0.0;

						drn[dc.ColumnName] = share * 100;
					}
				}

				dtp.AddGrandTotalPercentColumn();

				// NormTotal is derived from the count table's Total column and is drawn on the
				// second axis, not as a main series.
				if (stats)
				{
					dtp.AddDataColumn<double>("NormTotal", "Total", "70px");
					dtp.ColumnDecimalCounts["NormTotal"] = 1;
					dtp.SetNormalizedColumn(dt, "Total", "NormTotal");
					normcols.Add("NormTotal");
				}

				if (normmetric != null && stats)
				{
					dtp.AddDataColumn<double>("NormVisits", "Visits(n)", "70px");
					dtp.ColumnDecimalCounts["NormVisits"] = 1;
					dtp.SetNormalizedColumn(dt, "TotalVisits", "NormVisits");
					normcols.Add("NormVisits");
				}

				dtp.AddAverageRow();
			}

			PrepareChartLabels(dtp);

			if (UnsupportedReportSheetTable)
				return;

			// Normalized columns are taken out of the main series so that they appear only on the
			// second axis.
			var series = new StringList(dtp.DataSeries).Subtract(normcols);
			series.Remove("NormVisits");

			var chart = new CustomChart()
			{
				DataAxisTitle = ("{0} (in %)").Fmt(unit.ToCap()),
				DataAxisMinimum = 0,
				DataAxisMaximum = 100,
				MaxDataCount = dtp.ProperDataRows.Count(),
				Width = ChartWidth,
				Height = ChartHeight,
				Type = CustomChart.ChartType.Line,
				Series = series,
				SerieTitles = dtp.DataSerieTitles,
				LabelsColumn = dtp.LabelsColumn,
			};

			if (normcols.Count > 0)
			{
				chart.Series2 = normcols;

				var max = dtp.MaxProperDouble(normcols);
				// The second axis reaches at least 2. For example, a maximum of 1.4 gives 2, and
				// 3.2 gives 4.2.
				chart.DataAxis2Maximum = max <= 2 ? 2 : max + 1;
				chart.DataAxis2Minimum = 0;
				chart.DataAxis2Title = "Normalized All";

				MarkStatisticsValue(metric, chart, "NormTotal");
			}

			chart.DataTable = dtp;

			AddChart(chart);

			// The percent table is added before the count table at the same level.
			AddIntermediateTable(level, dtp);
			AddIntermediateTable(level, dt);

			// A t-test is run per geo, then on all geos as "Total", and on the normalization
			// metric when one is given. A loaded sheet table replaces this computation.
			if (stats)
			{
				var ttest = CreateTTestTable(dt);

				if (!LoadSheetTable(ttest))
				{
					foreach (ReportTable tab in set.Tables)
					{
						var name = tab.ShortTableName;
						AddTTest(GetRows(tab), metric, ttest, name, ToTTest(name));
					}

					AddTTest(GetRows(set), metric, ttest, "Total", ToTTest("Total"));

					if (normmetric != null)
						AddTTest(GetRows(set), normmetric, ttest, "TotalVisits", ToTTest("Visits"));

					FinalizeTTest(ttest);
				}

				AddSlideTable(ttest);
			}

			if (stats)
			{
				// The count table's series plus TotalVisits, added only if it is not already
				// present, are correlated.
				var corrcols = new StringList(dt.DataSeries);
				corrcols.AddUnique("TotalVisits");

				var corr = CreateCorrelationTable(null, dt, corrcols);
				AddSlideTable(corr);
			}

			OutputEstimatedData(set);
		}

		/// <summary>
		/// Rows of data and expected are paired by position, so expected needs at least as many
		/// proper rows. Each cell is (observed − expected)² / expected, and an expected value of 0
		/// gives 0. For example, 12 against 10 gives 0.4.
		/// </summary>
		protected ReportTable ComputeChiSquareValue(ReportTable data, ReportTable expected)
		{
			var tab = new ReportTable("Chi-square value");
			tab.AddColumns(data);
			tab.DefaultDecimalCount = data.DefaultDecimalCount;
			tab.DefaultColumnWidth = "110px";
			// The grand total cell carries the summed statistic, so its column is headed
			// Chi-square.
			tab.ColumnHeaders[tab.GrandTotalColumn] = "Chi-square";

			int k = data.ProperDataRows.Count();

			for (int i = 0; i < k; i++)
			{
				var dr = data.ProperDataRows.ElementAt(i);
				var dr2 = expected.ProperDataRows.ElementAt(i);

				var drn = tab.Rows.Add();
				drn[tab.LabelsColumn] = ((string)dr[data.LabelsColumn]).Trim();

				foreach (DataColumn dc in data.DataColumns)
				{
					var value = dr.Get<double>(dc.ColumnName);
					var eval = dr2.Get<double>(dc.ColumnName);
					var nval = 0.0;

					if (eval != 0.0)
						nval = Math.Pow(value - eval, 2) / eval;

					drn[dc.ColumnName] = nval;
				}
			}

			tab.SetGrandTotalCell();

			MarkStatisticsValue(tab.AcquireGrandTotalCellStyle());

			return tab;
		}

		/// <summary>
		/// The expected value for every row is the column mean. For example, with values 10, 20 and
		/// 30 the mean is 20, and the row with 10 gets (10−20)²/20 = 5. With no rows the loop body
		/// never runs, so the mean is never divided by zero.
		/// </summary>
		protected void AddChiSquareColumns(ReportTable dt, string column)
		{
			dt.AddDataColumn<double>("Chi-square", "Chi-square", "80px");
			dt.ColumnDecimalCounts["Chi-square"] = 0;

			var sum = dt.SumProperDouble(column);
			var n = dt.ProperDataRows.Count();

			foreach (DataRow dr in dt.ProperDataRows)
			{
				var v = dr.Get<double>(column);

				var vh = sum / n;
				var vs = 0.0;

				if (vh != 0)
					vs = Math.Pow(v - vh, 2) / vh;

				dr["Chi-square"] = vs;
			}
			
			// Cell colors apply to the Chi-square column, up to MaxOutputCount rows.
			dt.ApplyProperDataCellColors(GetColorFactory(), dt.MaxOutputCount, "Chi-square");

			dt.SetGrandTotalRow(null);
			MarkStatisticsValue(dt.AcquireGrandTotalCellStyle());
		}

		/// <summary>
		/// Uses "Chi" as the column name.
		/// </summary>
		protected void AddChiSquareColumnTo(ReportTable dt, string period, string split)
		{
			AddChiSquareColumnTo(dt, period, split, "Chi");
		}

		protected void AddChiSquareColumnTo(ReportTable dt, string period, string split, string chiCol)
		{
			var cc = chiCol;

			dt.AddDataColumn<double>(cc, chiCol);
			dt.ColumnDecimalCounts[cc] = 0;
			dt.ColumnWidths[cc] = "60px";

			// The column is removed from the data series so that it is not charted.
			dt.DataSeries.Remove(chiCol);

			var sum = dt.SumProperDouble(period);
			var ssum = dt.SumProperDouble(split);

			foreach (DataRow dr in dt.ProperDataRows)
			{
				var total = dr.Get<double>(period);
				var visits = dr.Get<double>(split);

				double sval = 0.0;

				if (sum != 0)
				{
					// The expected split value scales the row's period total by the
					// split-to-period ratio of the whole table. For example, a period total of
					// 100, a split sum of 50 and a period sum of 200 give 25; an observed 30 then
					// gives 1.0. A zero period sum or zero expected value gives 0.
					var expected = total * ssum / sum;
					if (expected != 0)
						sval = Math.Pow(visits - expected, 2) / expected;
				}

				dr[cc] = sval;
			}

			dt.ApplyProperDataCellColors(GetColorFactory(), cc);
		}

		/// <summary>
		/// Builds a separate table rather than adding a column. It uses the same expected-value
		/// formula, limited to the first min(row count, NumberOfObservations) rows.
		/// </summary>
		protected ReportTable AddChiSquareColumns(ReportTable dt, string period, string split)
		{
			ReportTable dtn = new ReportTable("Chi-square")
			{
				MaxOutputCount = Math.Min(dt.ProperDataRows.Count(), this.AnalyticsFile.NumberOfObservations),
			};

			var cmp = "Chi Value";
			dtn.DefaultColumnWidth = "80px";
			dtn.DefaultDecimalCount = 0;

			var label = dt.LabelsColumn;

			// A Ranking column, when present, replaces the labels column as the row identifier.
			if (dt.Columns.Contains("Ranking"))
			{
				dtn.AddRankingColumnFrom(dt);
				label = "Ranking";
				dtn.ColumnWidths[label] = "40px";
			}
			else
			{
				dtn.AddLabelsColumnFrom(dt);
			}

			dtn.AddDataColumn<double>(cmp, "Chi Value");

			var sum = dt.SumProperDouble(period);
			var ssum = dt.SumProperDouble(split);

			foreach (DataRow dr in dt.ProperDataRows.Take(dtn.MaxOutputCount.Value))
			{
				var total = dr.Get<double>(period);
				var visits = dr.Get<double>(split);

				double sval = 0.0;

				if (sum != 0)
				{
					var expected = total * ssum / sum;
					if (expected != 0)
						sval = Math.Pow(visits - expected, 2) / expected;
				}

				// the chi-square value for the cell being examined

				var drn = dtn.Rows.Add();

				// label is null only when dt has no labels column and no Ranking column. Rows then
				// carry just the chi value.
				if (label != null)
					drn[label] = dr[label];

				drn[cmp] = sval;
			}

			dtn.ApplyProperDataCellColors(GetColorFactory(), cmp);

			return dtn;
		}

		#endregion
	}
}
