/*
 * Builds two report sections, visit types over time and new, returning and total visits over time,
 * and holds the t-test and query-filter helpers they use. Each section opens a slide and downloads
 * data only when no report sheet is attached. It then loads its ReportTable from the sheet or
 * builds one row per entry of _mTimeRangeIntervals, and charts the result. With
 * AnalyticsFile.ApplyStatistics set, it also adds t-test and correlation tables: CreateTTestTable
 * makes rows for the same intervals, AddTTest fills one column by comparing each interval with the
 * one before, and FinalizeTTest drops the first row and colors the cells. The filter helpers add
 * time dimensions and exclusion filters to a QueryBuilder from AnalyticsFile settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary {
	// ===========================================================================
	public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T : WebAnalyticsFile {

		// ----------------------------------------------------------------------
		protected void AddTypesOfVisits(string section) {
			OpenSectionSlide("{0} {1} over time".Fmt(section, VisitTypeNamePlural));

			//-----------------------------------------------------------------------------
			if (AnalyticsFile.ReportSheet == null) {
				// Data is downloaded only when no report sheet is attached; if the download fails,
				// the method stops right after opening the section slide.
				if (!DownloadTimesOfVisitsData()) {
					return;
				}
			}

			//-----------------------------------------------------------------------------
			var dates = _mTimeRangeIntervals;

			ReportTable dt = null;
			ReportTable dt2 = null;

			//-----------------------------------------------------------------------------
			var hasSplit = false;

			var dtVisitTypes = new ReportTable("{0} over time".Fmt(VisitTypeNamePlural));
			dt = dtVisitTypes;

			// When LoadSheetTable returns false, the table is built here from the per-type
			// downloads held in _mTimers.
			if (!LoadSheetTable(dtVisitTypes)) {
				dtVisitTypes.DefaultColumnWidth = VisitTypesColumnWidth;

				if (hasSplit) {
					dtVisitTypes.DefaultColumnWidth = "auto";
				}

				dtVisitTypes.AddIndexColumn();
				dtVisitTypes.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

				foreach (var visitTypeName in VisitTypes) {
					dtVisitTypes.AddDataColumn<int>("{0}".Fmt(visitTypeName), ToCount(visitTypeName), GetVisitTypesWidth(visitTypeName));

					if (hasSplit) {
						var visitTypeSplitName = "{0} - Split".Fmt(visitTypeName);
						dtVisitTypes.AddDataColumn<int>("{0}".Fmt(visitTypeSplitName), ToSplitCount(visitTypeName));
					}
				}

				foreach (var day in dates) {
					var dr = dtVisitTypes.Rows.Add();
					dr["Time"] = day;

					foreach (var visitTypeName in VisitTypes) {
						// Each cell sums ga:visits over the rows of that type's download whose
						// time matches the interval; an interval with no matching rows gets 0.
						dr[visitTypeName] = _mTimers[visitTypeName].DataRows.Where(p => MatchesTime(p, day)).Sum(p => p.Field<int>("ga:visits"));
					}

					if (hasSplit) {
						foreach (var visitTypeName in VisitTypes) {
							var visitTypeSplitName = "{0} - Split".Fmt(visitTypeName);
							dr[visitTypeSplitName] = _mTimersSplit[visitTypeSplitName].DataRows.Where(p => MatchesTime(p, day)).Sum(p => p.Field<int>("ga:visits"));
						}
					}
				}

				// The grand total column is the per-row reference that the percent table below
				// divides by.
				dtVisitTypes.AddGrandTotalColumn();
				dtVisitTypes.AddGrandTotalRow();
			}

			PrepareChartLabels(dtVisitTypes);

			// When this flag is set, the section ends with no chart and no tables added.
			if (UnsupportedReportSheetTable) {
				return;
			}
			//-----------------------------------------------------------------------------
			var ttestColumns = new StringList();

			var dtVisitTypesPercentLabel = "{0} over time (%)".Fmt(VisitTypeNamePlural);
			var dtVisitTypesPercent = new ReportTable(dtVisitTypesPercentLabel);
			dt2 = dtVisitTypesPercent;

			dtVisitTypesPercent.DefaultColumnWidth = VisitTypesColumnWidth;
			dtVisitTypesPercent.DefaultDecimalCount = 0;

			if (hasSplit) {
				dtVisitTypesPercent.DefaultColumnWidth = "auto";
			}

			dtVisitTypesPercent.AddIndexColumn();
			dtVisitTypesPercent.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

			foreach (var visitTypeName in VisitTypes) {
				dtVisitTypesPercent.AddDataColumn<double>("{0}".Fmt(visitTypeName), ToPercent(visitTypeName), GetVisitTypesWidth(visitTypeName));
			}

			LoadSheetTable(dtVisitTypesPercent);
			// Percent rows are computed only when no report sheet is attached, whatever
			// LoadSheetTable returned above.
			if (AnalyticsFile.ReportSheet == null) {
				foreach (var dr in dt.ProperDataRows) {
					var dr2 = dtVisitTypesPercent.Rows.Add();
					dr2["Time"] = dr["Time"];

					foreach (var c in dt.DataColumns) {
						var viewNumber = dr.Field<int>(c);
						// Each count is divided by the row's grand total: 30 of 120 gives 25.0.
						// Because the reference is a double, the division is not truncated, and a
						// total of 0 leaves the cell at 0.
						var referenceNumber = dr.Field<double>(dt.GrandTotalColumn);
						var percent = 0.0;
						if (referenceNumber > 0.0) {
							percent = (viewNumber / referenceNumber) * 100.0;
						}
						dr2[c.ColumnName] = percent;
					}
				}

				dtVisitTypesPercent.AddGrandTotalPercentColumn();

				// With statistics on, the row totals of the counts table are normalized into
				// NormTotal with one decimal, and the column is listed in ttestColumns so the
				// chart draws it on the second axis.
				if (AnalyticsFile.ApplyStatistics && !hasSplit) {
					dtVisitTypesPercent.AddDataColumn<double>("NormTotal", "Total", "60px");
					dtVisitTypesPercent.ColumnDecimalCounts["NormTotal"] = 1;
					dtVisitTypesPercent.SetNormalizedColumn(dt, "Total", "NormTotal");
					ttestColumns.Add("NormTotal");
				}

				dtVisitTypesPercent.AddAverageRow();
			}

			PrepareChartLabels(dtVisitTypesPercent);

			if (UnsupportedReportSheetTable) {
				return;
			}

			// The main axis is fixed at 0 to 100 percent, and the series exclude the second-axis
			// columns so NormTotal is not drawn twice.
			var chartVisitorsOverTime = new CustomChart {
				Width = ChartWidth,
				Height = ChartHeight,
				Type = CustomChart.ChartType.Graph,

				MaxDataCount = dtVisitTypesPercent.ProperDataRows.Count(),

				DataAxisMaximum = 100.0,
				DataAxisMinimum = 0.0,
				DataAxisTitle = "{0} (in %)".Fmt(VisitsName),

				Series = dtVisitTypesPercent.DataSeries.Subtract(ttestColumns),
				SerieTitles = dtVisitTypesPercent.DataSerieTitles,

				LabelsColumn = dtVisitTypesPercent.LabelsColumn
			};

			if (ttestColumns.Count > 0) {
				chartVisitorsOverTime.Series2 = ttestColumns;
				var maxValue = dtVisitTypesPercent.MaxProperDouble(ttestColumns);
				// The second axis tops out at 2 for values up to 2; otherwise it is the whole part
				// plus one, so a maximum of 3.4 gives 4 and 1.7 gives 2.
				chartVisitorsOverTime.DataAxis2Maximum = (maxValue <= 2.0) ? 2 : (int)maxValue + 1;
				chartVisitorsOverTime.DataAxis2Minimum = 0.0;
				chartVisitorsOverTime.DataAxis2Title = "Normalized Total";

				MarkStatisticsValue(chartVisitorsOverTime, "NormTotal");
			}

			chartVisitorsOverTime.DataTable = dtVisitTypesPercent;

			// The chart comes first, then the percent table, then the raw counts table.
			AddChart(chartVisitorsOverTime);
			AddIntermediateTable(dtVisitTypesPercent);
			AddIntermediateTable(dtVisitTypes);

			//-----------------------------------------------------------------------------
			if (AnalyticsFile.ApplyStatistics) {
				// Each visit type gets a t-test column computed from that type's raw download
				// rows. The Total column uses all rows in _mTimers, and AddTTest turns it into the
				// grand total column because of its name.
				var dt3 = CreateTTestTable(dtVisitTypes);

				foreach (var visitTypeName in VisitTypes) {
					AddTTest(_mTimers[visitTypeName].DataRows, "ga:visits", dt3, visitTypeName, ToTTest(visitTypeName), GetVisitTypesWidth(visitTypeName));
				}

				AddTTest(_mTimers.AllDataRows, "ga:visits", dt3, "Total", ToTTest("Total"), dtVisitTypes.GetColumnWidthSource("Total"));

				FinalizeTTest(dt3);
				AddSlideTable(dt3);

				if (AnalyticsFile.ApplyStatistics) {
					var dt5 = CreateCorrelationTable(dtVisitTypes);

					AddSlideTable(dt5);
				}
			}
		}

		// ----------------------------------------------------------------------
		protected void AddVisitorsOverTime(string section) {
			OpenSectionSlide("{0} {1} over time".Fmt(section, VisitsName));

			AddSelectInfo();

			//-----------------------------------------------------------------------------
			if (AnalyticsFile.ReportSheet == null) {
				if (!DownloadVisitorsOverTimeData()) {
					return;
				}
			}

			//-----------------------------------------------------------------------------
			var dateRanges = _mTimeRangeIntervals;

			// Split columns and split statistics depend on the split download holding at least one
			// table.
			var hasSplit = _mVisitorsOverTimeSplit != null && _mVisitorsOverTimeSplit.Tables.Count() > 0;

			// These source tables stay null when the table is loaded from the sheet, and that
			// later selects the non-split statistics branch.
			ReportTable dtNewVisitsOverTime = null;
			ReportTable dtAllVisitsOverTime = null;
			ReportTable dtReturningVisitsOverTime = null;

			ReportTable dtNewVisitsOverTimeSplit = null;
			ReportTable dtAllVisitsOverTimeSplit = null;
			ReportTable dtReturningVisitsOverTimeSplit = null;

			var dtVisitorsOverTime = new ReportTable("{0} over time".Fmt(VisitsName));
			if (!LoadSheetTable(dtVisitorsOverTime)) {
				dtVisitorsOverTime.DefaultColumnWidth = "80px";
				dtVisitorsOverTime.AddIndexColumn();
				dtVisitorsOverTime.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

				// Each of New, Returning and All is followed by its Split counterpart when split
				// data exists, so the column order is base, split, base, split.
				dtVisitorsOverTime.AddDataColumn<int>("NewVisitors", ToCount("New {0}".Fmt(VisitsName.ToLower())));
				if (hasSplit) {
					dtVisitorsOverTime.AddDataColumn<int>("NewVisitorsSplit", ToSplitCount("New {0}".Fmt(VisitsName.ToLower())));
				}

				dtVisitorsOverTime.AddDataColumn<int>("ReturningVisitors", ToCount("Returning"));
				if (hasSplit) {
					dtVisitorsOverTime.AddDataColumn<int>("ReturningVisitorsSplit", ToSplitCount("Returning"));
				}

				dtVisitorsOverTime.AddDataColumn<int>("AllVisitors", ToCount("Total {0}".Fmt(VisitsName.ToLower())));
				if (hasSplit) {
					dtVisitorsOverTime.AddDataColumn<int>("AllVisitorsSplit", ToSplitCount("Total {0}".Fmt(VisitsName.ToLower())));
				}

				dtNewVisitsOverTime = _mVisitorsOverTime["NewVisitors"];
				dtAllVisitsOverTime = _mVisitorsOverTime["AllVisitors"];
				dtReturningVisitsOverTime = _mVisitorsOverTime["ReturningVisitors"];
				if (hasSplit) {
					dtNewVisitsOverTimeSplit = _mVisitorsOverTimeSplit["NewVisitors"];
					dtAllVisitsOverTimeSplit = _mVisitorsOverTimeSplit["AllVisitors"];
					dtReturningVisitsOverTimeSplit = _mVisitorsOverTimeSplit["ReturningVisitors"];
				}

				foreach (var drDate in dateRanges) {
					var dr = dtVisitorsOverTime.Rows.Add();
					dr["Time"] = drDate;

					// GetRows picks the rows of the source table for this interval; their
					// ga:visits values are summed into the cell.
					var newVisits = GetRows(drDate, dtNewVisitsOverTime).Sum(p => p.Field<int>("ga:visits"));
					dr["NewVisitors"] = newVisits;

					var allVisits = GetRows(drDate, dtAllVisitsOverTime).Sum(p => p.Field<int>("ga:visits"));
					dr["AllVisitors"] = allVisits;

					var retuVisits = GetRows(drDate, dtReturningVisitsOverTime).Sum(p => p.Field<int>("ga:visits"));
					dr["ReturningVisitors"] = retuVisits;

					if (hasSplit) {
						var newVisitsSplit = GetRows(drDate, dtNewVisitsOverTimeSplit).Sum(p => p.Field<int>("ga:visits"));
						dr["NewVisitorsSplit"] = newVisitsSplit;

						var allVisitsSplit = GetRows(drDate, dtAllVisitsOverTimeSplit).Sum(p => p.Field<int>("ga:visits"));
						dr["AllVisitorsSplit"] = allVisitsSplit;

						var retuVisitsSplit = GetRows(drDate, dtReturningVisitsOverTimeSplit).Sum(p => p.Field<int>("ga:visits"));
						dr["ReturningVisitorsSplit"] = retuVisitsSplit;
					}
				}

				// Only a grand total row is added, because AllVisitors already holds the
				// per-interval total.
				dtVisitorsOverTime.AddGrandTotalRow();
			}

			if (UnsupportedReportSheetTable) {
				return;
			}

			// The axis maximum is 1.2 times the largest value to leave headroom: a peak of 500
			// gives an axis top of 600.
			var maxValue = dtVisitorsOverTime.MaxProperDouble();
			PrepareChartLabels(dtVisitorsOverTime);

			var chartVisitorsOverTime = new CustomChart {
				Width = ChartWidth,
				Height = ChartHeight,
				Type = CustomChart.ChartType.Graph,

				MaxDataCount = dtVisitorsOverTime.ProperDataRows.Count(),

				DataAxisMinimum = 0,
				DataAxisMaximum = maxValue * 1.2,
				DataAxisStringFormat = "{0:N0}",

				LabelAxisTitle = "{0} over time".Fmt(VisitsName),
				LabelsColumn = dtVisitorsOverTime.LabelsColumn,
				Series = dtVisitorsOverTime.DataSeries,
				SerieTitles = dtVisitorsOverTime.DataSerieTitles,

				DataTable = dtVisitorsOverTime
			};
			AddChart(chartVisitorsOverTime);

			//-----------------------------------------------------------------------------
			var ttestAdded = false;
			ReportTable dt3 = null;

			// The split source tables are set only when the table was built here. A loaded sheet
			// therefore always takes this branch, where the inner ReportSheet check then skips the
			// t-tests.
			if (AnalyticsFile.ApplyStatistics && dtNewVisitsOverTimeSplit == null) {
				if (AnalyticsFile.ReportSheet == null) {
					dtVisitorsOverTime.FreezeDataSeries = true;

					// Without split data, the t-test columns are appended to the visitors table
					// itself and colored, so that table becomes a slide table below.
					AddTTest(GetRows(dtNewVisitsOverTime), "ga:visits", dtVisitorsOverTime, "NewTTest", ToTTest("New"), dtVisitorsOverTime.DefaultColumnWidth);
					AddTTest(GetRows(dtReturningVisitsOverTime), "ga:visits", dtVisitorsOverTime, "ReturningTTest", ToTTest("Returning"), dtVisitorsOverTime.DefaultColumnWidth);
					AddTTest(GetRows(dtAllVisitsOverTime), "ga:visits", dtVisitorsOverTime, "AllTTest", ToTTest("Total"), dtVisitorsOverTime.DefaultColumnWidth);

					MarkTTestColors(dtVisitorsOverTime, new[] { "NewTTest", "ReturningTTest", "AllTTest" });
					ttestAdded = true;
				}
			} else if (dtNewVisitsOverTimeSplit != null && AnalyticsFile.ApplyStatistics) {
				// With split data, a separate t-test table gets six columns, base and split for
				// New, Returning and Total. Its cells are computed only when LoadSheetTable
				// returns false.
				dt3 = CreateTTestTable(dtVisitorsOverTime);
				if (!LoadSheetTable(dt3)) {
					dt3.DefaultColumnWidth = "100px";
					AddTTest(GetRows(dtNewVisitsOverTime), "ga:visits", dt3, "NewTTest", ToTTest("Base: New"));
					AddTTest(GetRows(dtReturningVisitsOverTime), "ga:visits", dt3, "ReturningTTest", ToTTest("Base: Returning"));
					AddTTest(GetRows(dtAllVisitsOverTime), "ga:visits", dt3, "AllTTest", ToTTest("Base: Total"));
					AddTTest(GetRows(dtNewVisitsOverTimeSplit), "ga:visits", dt3, "SplitNewTTest", ToTTest("Split: New"));
					AddTTest(GetRows(dtReturningVisitsOverTimeSplit), "ga:visits", dt3, "SplitReturningTTest", ToTTest("Split: Returning"));
					AddTTest(GetRows(dtAllVisitsOverTimeSplit), "ga:visits", dt3, "SplitAllTTest", ToTTest("Split: Total"));

					FinalizeTTest(dt3);
				}
			}

			// Whether the visitors table is shown on a slide or only as an intermediate table
			// depends on whether it received t-test columns.
			if (ttestAdded) {
				AddSlideTable(dtVisitorsOverTime);
			} else {
				AddIntermediateTable(2, dtVisitorsOverTime);
			}

			if (dt3 != null) {
				AddSlideTable(dt3);
			}

			//-----------------------------------------------------------------------------
			if (AnalyticsFile.ApplyStatistics) {
				// Correlates the New and Returning columns of the visitors table.
				var dt4 = CreateCorrelationTable(dtVisitorsOverTime, "NewVisitors", "ReturningVisitors");

				AddSlideTable(dt4);
			}

			// Each source table is passed on, split ones only when they were set.
			OutputEstimatedData(dtNewVisitsOverTime);
			OutputEstimatedData(dtAllVisitsOverTime);
			OutputEstimatedData(dtReturningVisitsOverTime);

			if (dtNewVisitsOverTimeSplit != null) {
				OutputEstimatedData(dtNewVisitsOverTimeSplit);
				OutputEstimatedData(dtAllVisitsOverTimeSplit);
				OutputEstimatedData(dtReturningVisitsOverTimeSplit);
			}
		}

		#region t-tests
		// ----------------------------------------------------------------------
		protected void FinalizeTTest(ReportTable dt) {
			// Row 0 is removed because AddTTest leaves the first interval without a value, since
			// it has no earlier interval to compare against.
			dt.Rows.RemoveAt(0);
			dt.ApplyProperDataCellColors(GetColorFactory(false));

			// The grand total column, which a t-test column named Total becomes, is colored by a
			// separate call.
			if (dt.GrandTotalColumn != null) {
				MarkTTestColors(dt, new[] { dt.GrandTotalColumn });
			}
		}

		/// <summary>
		/// Recolors only the named columns, with the same color factory FinalizeTTest uses.
		/// </summary>
		protected void MarkTTestColors(ReportTable dt, IEnumerable<string> columns) {
			dt.ApplyProperDataCellColors(GetColorFactory(false), columns);
		}

		protected void MarkTTestColors(ReportTable dt, params string[] columns) {
			dt.ApplyProperDataCellColors(GetColorFactory(false), columns);
		}

		// ----------------------------------------------------------------------
		protected void MarkStatisticsValue(CellStyle c) {
			c.Background = Brushes.LightSkyBlue;
			c.FontWeight = System.Windows.FontWeights.Bold;
		}

		// ----------------------------------------------------------------------
		protected void MarkStatisticsValue(string metric, CustomChart chart, string series) {
			// ga:pageviews gets the gray 2-on/2-off line; every other metric, ga:visits included,
			// gets the dark blue line.
			if (metric == "ga:visits") {
				MarkStatisticsValue(chart, series);
				return;
			}
			if (metric == "ga:pageviews") {
				MarkStatisticsValue2(chart, series);
				return;
			}
			MarkStatisticsValue(chart, series);
		}

		// ----------------------------------------------------------------------
		protected void MarkStatisticsValue(CustomChart chart, string series) {
			// A thick dark blue line dashed 3 on, 3 off, with no point dots.
			chart.AcquireStyle(series).LineDashPattern = new double[] { 3.0, 3.0 };
			chart.AcquireStyle(series).LineDotSize = 0.0;
			chart.AcquireStyle(series).LineThickness = 4.0;
			chart.AcquireStyle(series).LineStrokeColor = Colors.DarkBlue;
		}

		// ----------------------------------------------------------------------
		protected void MarkStatisticsValue2(CustomChart chart, string series) {
			// Differs from the dark blue style only in a gray 2-on/2-off dash.
			chart.AcquireStyle(series).LineDashPattern = new double[] { 2.0, 2.0 };
			chart.AcquireStyle(series).LineDotSize = 0.0;
			chart.AcquireStyle(series).LineThickness = 4.0;
			chart.AcquireStyle(series).LineStrokeColor = Colors.DarkGray;
		}

		// ----------------------------------------------------------------------
		protected void MarkStatisticsValue3(CustomChart chart, string series) {
			// Gray like MarkStatisticsValue2 but with wider gaps, 3 on and 5 off.
			chart.AcquireStyle(series).LineDashPattern = new double[] { 3.0, 5.0 };
			chart.AcquireStyle(series).LineDotSize = 0.0;
			chart.AcquireStyle(series).LineThickness = 4.0;
			chart.AcquireStyle(series).LineStrokeColor = Colors.DarkGray;
		}

		// ----------------------------------------------------------------------
		protected double TTest(double mean1, double std1, double number1, double mean2, double std2, double number2) {
			// Two-sample t statistic with pooled variance: the difference of means divided by
			// sqrt(sp²/n1 + sp²/n2), where sp² weights each variance by n−1. Example: means 12 and
			// 10, both deviations 2 and both counts 8 give sp² = 4, a divisor of 1, and t = 2.
			// Doubles raise no exception, so n1 + n2 = 2 yields NaN or infinity.
			var denominator = mean1 - mean2;
			var inThe = (((number1 - 1.0) * Math.Pow(std1, 2.0)) + ((number2 - 1.0) * Math.Pow(std2, 2.0))) / (number1 + number2 - 2.0);
			var deno = Math.Sqrt(inThe / number1 + inThe / number2);
			var result = denominator / deno;
			return result;
		}


		// ----------------------------------------------------------------------
		protected double Stdev(IEnumerable<double> doubleList) {
			// Population standard deviation computed as sqrt(mean of squares − squared mean),
			// dividing by count: {2, 4} gives 20/2 − 9 = 1, so 1. An empty sequence gives 0. The
			// sequence is enumerated three times, so a deferred query is re-evaluated each time.
			var count = doubleList.Count();
			if (count == 0) {
				return 0.0;
			}
			var average = count > 0 ? doubleList.Average() : 0.0;
			var sumOfSquares = 0.0;

			foreach (var doube in doubleList) {
				sumOfSquares += ((double)doube) * ((double)doube);
			}

			var result = sumOfSquares / count;
			return Math.Sqrt(result - average * average);
		}


		// ----------------------------------------------------------------------
		public void AddTTest(IEnumerable<DataRow> data, string dataDim, ReportTable dt2, string ttestcolumn, string ttestcolumnUI) {
			// Uses a default column width of 100px.
			AddTTest(data, dataDim, dt2, ttestcolumn, ttestcolumnUI, "100px");
		}

		// ----------------------------------------------------------------------
		public void AddTTest(IEnumerable<DataRow> data, string dataDim, ReportTable dt2, string ttestcolumn, string ttestcolumnUI, string testcolWidth) {
			// A null metric falls back to ga:visits.
			if (dataDim == null) {
				dataDim = "ga:visits";
			}

			var indexColumn = "Time";

			// A column named Total becomes the table's grand total column; any other name becomes
			// an ordinary data column. Both show one decimal.
			if (ttestcolumn == "Total") {
				dt2.AddGrandTotalColumn<double>(ttestcolumn, ttestcolumnUI, testcolWidth);
			} else {
				dt2.AddDataColumn<double>(ttestcolumn, ttestcolumnUI, testcolWidth);
			}
			dt2.ColumnDecimalCounts[ttestcolumn] = 1;

			IEnumerable<double> doubleListRef = null;

			// Rows are walked in table order. Each row's sample is the values of dataDim in the
			// data rows whose day matches that row's Time label.
			foreach (var dr in dt2.ProperDataRows) {
				var time = dr.Field<string>(indexColumn);

				var dataOfTime = from p in data where DoesDayMatchLongMonth(p, time) select p;
				var dataOfTimePatternREF_ConcatenateQuests = from p in dataOfTime select p.Get<double>(dataDim);
				var doubleListTest = dataOfTimePatternREF_ConcatenateQuests;
				// The first row has no reference sample and gets no value. Each later row compares
				// its sample with the previous row's, so for intervals A then B, B's cell holds
				// the t of B against A.
				if (doubleListRef != null) {
					var numberRef = doubleListRef.Count();
					// An empty sample counts as mean 0 and deviation 0.
					var meanRef = numberRef > 0 ? doubleListRef.Average() : 0.0;
					var stdRef = Stdev(doubleListRef);
					var numberTest = doubleListTest.Count();
					var meanTest = numberTest > 0 ? doubleListTest.Average() : 0.0;
					var stdTest = Stdev(doubleListTest);
					// The current sample comes first, so t is positive when the current mean
					// exceeds the previous one.
					var tTest = TTest(meanTest, stdTest, numberTest, meanRef, stdRef, numberRef);
					dr[ttestcolumn] = tTest;
				}
				// The current sample, still a deferred query, becomes the reference for the next
				// row.
				doubleListRef = doubleListTest;
			}
		}

		// ----------------------------------------------------------------------
		public ReportTable CreateTTestTable(ReportTable src) {
			// The title is "t-test: " followed by the source table's name.
			return CreateTTestTable("t-test: {0}".Fmt(src.TableName));
		}

		// ----------------------------------------------------------------------
		public ReportTable CreateTTestTable(string title) {
			var ttestTable = new ReportTable(title);
			ttestTable.AddIndexColumn();
			ttestTable.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

			// Pre-fills one row per interval with only its Time label, so AddTTest can fill the
			// columns row by row.
			foreach (var day in _mTimeRangeIntervals) {
				var dr3 = ttestTable.Rows.Add();
				dr3["Time"] = day;
			}

			ttestTable.SetRankingColumn();

			return ttestTable;
		}
		#endregion

		#region Filtering
		// ----------------------------------------------------------------------
		public void AddTimeDimensions(QueryBuilder qb) {
			// Time dimensions follow the file's granularity type.
			qb.AddTimeDimensions(AnalyticsFile.GranularityType);
		}

		// ----------------------------------------------------------------------
		public void AddTimeDimensionsForStatistics(QueryBuilder qb) {
			// The day dimension is appended only when the file asks for a t-test date dimension.
			if (AnalyticsFile.IncludeTTestDateDimension) {
				qb.AppendDayTimeDimension();
			}
		}

		// ----------------------------------------------------------------------
		public void SetRestOfFilters(QueryBuilder qb, PageFilterMode pmode) {
			// Uses the file's configured split method.
			SetRestOfFilters(qb, AnalyticsFile.SplitMethod, pmode);
		}

		// ----------------------------------------------------------------------
		public void SetRestOfFilters(QueryBuilder qb, SplitMethod mode, PageFilterMode pmode) {
			// Geos in UIGeoList are excluded unless the rest of the world is included or the split
			// is on geos.
			if (!AnalyticsFile.IncludeROW && mode != SplitMethod.SplitOnGeos) {
				qb.SetGeoFilters(FilterType.Exclude, AnalyticsFile.UIGeoList);
			}

			// Pages are excluded unless the rest of pages is included or the split is on pages.
			// pmode then picks the exclusion list, and NA adds no page filter.
			if (!AnalyticsFile.IncludeROP && mode != SplitMethod.SplitOnPages) {
				switch (pmode) {
				case PageFilterMode.NA:
					break;

				case PageFilterMode.CategoriesOnly:
					qb.SetPageFilters(CategoryFilterMode, FilterType.Exclude, AnalyticsFile.PageCategoryPaths);
					break;

				case PageFilterMode.PagesAndCategories:
					qb.SetPageFilters(CategoryFilterMode, FilterType.Exclude, AnalyticsFile.PagesAndCategories);
					break;

				case PageFilterMode.PagesOnly:
					qb.SetPageFilters(CategoryFilterMode, FilterType.Exclude, AnalyticsFile.PagePaths);
					break;
				}
			}
		}



		// ----------------------------------------------------------------------
		public void SetRestOf(QueryBuilder qb, RestOfMode ropmode) {
			// Unlike SetRestOfFilters, this ignores the split method and the IncludeROW and
			// IncludeROP flags; ExcludeROWandROP applies both exclusions.
			if (ropmode == RestOfMode.ExcludeROP || ropmode == RestOfMode.ExcludeROWandROP) {
				if (AnalyticsFile.IncludeSplitVerificationDimensions) {
					// ga:pagePath is added for verification only when the first entry of
					// PagesAndCategories is non-null.
					if (AnalyticsFile.PagesAndCategories.FirstOrDefault() != null) {
						qb.AddDimension("ga:pagePath");
					}
				}
				qb.AddPages(CategoryFilterMode, LogOp.And, FilterType.Exclude, AnalyticsFile.PagesAndCategories);
			}
			if (ropmode == RestOfMode.ExcludeROW || ropmode == RestOfMode.ExcludeROWandROP) {
				qb.SetGeoFilters(FilterType.Exclude, AnalyticsFile.UIGeoList);
			}
		}
		#endregion
	}

}
