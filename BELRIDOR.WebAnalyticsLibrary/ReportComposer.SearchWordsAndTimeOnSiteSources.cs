/*
 * Builds several report sections: source, geography and visit-type tables for the section 7
 * profiles, time on site (7.9), pageviews (7.6), search words (2.5), per-page geography (5.4) and
 * thin wrappers for countries, page depths and visit types. Each public-facing Add method checks
 * an AnalyticsFile flag, opens its section slide and runs the precondition checks before building
 * anything. Every table is first offered to LoadSheetTable, and it is filled from downloaded data
 * only when that call returns false. The section 7 methods build a Period table, then a Split
 * table when a time split exists, and output the difference between them. Downloaded search-word
 * and page-depth tables are kept in instance fields so later steps can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using Path = System.IO.Path;
#pragma warning disable 618
namespace BELRIDOR.WebAnalyticsLibrary
{
	public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
	{
		/// <summary>
		/// Builds the sources-by-visit-type table from summed ga:visits, then the same for
		/// geographic areas when AnalyticsFile.HasGeos, and from both a percent table with a
		/// "Sources" block and an optional "Regions" block. Each block is scaled against its own
		/// table total. The out parameters return the two base tables; geoTimers stays null when
		/// there are no geos.
		/// </summary>
		private ReportTable GenerateSiteProfileSourcesAndGeo(OverTime overtime, bool output, out ReportTable sourceTimers, out ReportTable geoTimers)
		{
			var prefix = GetSection7Prefix(overtime);

			// Both out parameters must be assigned before any other step.
			sourceTimers = null;
			geoTimers = null;

			var sourceAndVisitTypesTable = new ReportTable(prefix + "Sources and Visit Types");
			// Assigned before LoadSheetTable so the caller receives the table whether it was
			// loaded or computed.
			sourceTimers = sourceAndVisitTypesTable;
			if (!LoadSheetTable(sourceAndVisitTypesTable))
			{
				sourceAndVisitTypesTable.DefaultColumnWidth = VisitTypesColumnWidth;
				sourceAndVisitTypesTable.DefaultDecimalCount = 0;
				sourceAndVisitTypesTable.AddLabelsColumn("Source");
				foreach (var medium in AnalyticsFile.QueryMediaWithROS)
				{
					var mediumLabel = medium.UIName;
					var mediumRow = sourceAndVisitTypesTable.Rows.Add();
					mediumRow["Source"] = mediumLabel;
					// Each timer for this medium becomes a column, so the column set is the union
					// of timer names over all media.
					foreach (var timer in GetTimersPerMedium(medium, overtime, RestOfMode.NA))
					{
						var columnLabel = timer.Name;
						sourceAndVisitTypesTable.AcquireDataColumn<double>(columnLabel, columnLabel);
						sourceAndVisitTypesTable.ColumnWidths[columnLabel] = GetVisitTypesWidth(columnLabel);
						var caption = "{0} - {1} - {2}".Fmt(columnLabel, medium, ((string) overtime.ToString()).ToEndFrom('.'));
						// The caption combines the timer name, the medium and the overtime text,
						// and labels the downloaded table.
						var sourceTable = DownloadTable(timer.ToString(), caption, columnLabel, medium.Name);
						// The cell is the sum of ga:visits over every row of the downloaded table
						// for this medium and timer.
						mediumRow[timer.Name] = sourceTable.SumDouble("ga:visits");
					}
				}
				// Grand totals are added only after all cells are filled, so they cover every
				// medium row and timer column.
				sourceAndVisitTypesTable.AddGrandTotalColumn();
				sourceAndVisitTypesTable.AddGrandTotalRow();
			}

			// Output of the base table also needs IncludeExtraTablesForSection7, so output alone
			// does not show it.
			if (output && IncludeExtraTablesForSection7)
				AddDelayedIntermediateTable(sourceAndVisitTypesTable.LongTableName, sourceAndVisitTypesTable);

			// Geo(s) and Visit Types

			if (AnalyticsFile.HasGeos)
			{
				var segmentAndGeoTable = new ReportTable(prefix + "Geo(s) and Visit Types");
				geoTimers = segmentAndGeoTable;
				if (!LoadSheetTable(segmentAndGeoTable))
				{
					segmentAndGeoTable.DefaultColumnWidth = VisitTypesColumnWidth;
					segmentAndGeoTable.DefaultDecimalCount = 0;
					segmentAndGeoTable.AddLabelsColumn("Area");
					foreach (var timer in GetTimers())
					{
						// The timer is altered by RemoveTimeDimensions before its geographic data
						// is downloaded.
						timer.RemoveTimeDimensions();
						var geoTables = DownloadGeographicAreasDataForTimer(timer, overtime, RestOfMode.NA);
						foreach (var geoTable in geoTables)
						{
							segmentAndGeoTable.AcquireDataColumn<double>(timer.Name, timer.Name);
							segmentAndGeoTable.ColumnWidths[timer.Name] = GetVisitTypesWidth(timer.Name);
							// The area row is looked up by the geo table's short name for each
							// timer, and that timer's column is set on it.
							var row = segmentAndGeoTable.AcquireLabelRow(geoTable.ShortTableName);
							row[timer.Name] = geoTable.SumDouble("ga:visits");
						}
					}
					segmentAndGeoTable.AddGrandTotalColumn();
					segmentAndGeoTable.AddGrandTotalRow();
				}
				if (output && IncludeExtraTablesForSection7)
					AddDelayedIntermediateTable(segmentAndGeoTable.LongTableName, segmentAndGeoTable);
			}

			// Computations
			var typeSourceAndGeoPercentsTable = new ReportTable("Type - Sources and Geo(s) - Percent") {LongTableName = prefix + "Type - Sources and Geo(s) - Percent"};

			// The percent table is only computed when LoadSheetTable returns false. The colouring
			// and output after this block run in both cases.
			if (!LoadSheetTable(typeSourceAndGeoPercentsTable))
			{
				typeSourceAndGeoPercentsTable.AddLabelsColumn("X", "", "100px");
				typeSourceAndGeoPercentsTable.DefaultColumnWidth = VisitTypesColumnWidth;
				typeSourceAndGeoPercentsTable.DefaultDecimalCount = 0;

				// Columns are copied from sourceTimers, so geo columns with other names are only
				// filled where they match these names.
				typeSourceAndGeoPercentsTable.AddDataColumns(sourceTimers);
				foreach (var column in typeSourceAndGeoPercentsTable.DataColumns)
				{
					typeSourceAndGeoPercentsTable.ColumnHeaders[column.ColumnName] = column.ColumnName;
				}

				// Example: with a source-table total of 1000 and a cell of 250, the cell becomes
				// 250/1000*100 = 25. A total of zero or less leaves every cell at 0 instead of
				// dividing by zero.
				var tableTotal = sourceTimers.SumProperDouble();
				// Section headers are keyed by the current row count, so "Sources" is attached to
				// the first row added next, here index 0.
				typeSourceAndGeoPercentsTable.RowSectionHeaders[typeSourceAndGeoPercentsTable.Rows.Count] = "Sources";
				foreach (var sourceTimerRow in sourceTimers.ProperDataRows)
				{
					var newRow = typeSourceAndGeoPercentsTable.Rows.Add();
					newRow["X"] = sourceTimerRow.Field<string>(0).Indent(4);

					foreach (var sourceColumn in sourceTimers.DataColumns)
					{
						var data = sourceTimerRow.Field<double>(sourceColumn.ColumnName);
						double fraction = 0;
						if (tableTotal > 0)
						{
							fraction = data/tableTotal;
						}
						var percent = fraction*100;
						newRow[sourceColumn.ColumnName] = percent;
					}
				}

				// Intra-Geography
				if (AnalyticsFile.HasGeos)
				{
					// Keyed by the number of rows already added, so "Regions" starts right after
					// the last source row.
					typeSourceAndGeoPercentsTable.RowSectionHeaders[typeSourceAndGeoPercentsTable.Rows.Count] = "Regions";
					// Regions use the geo table's own total, so the two blocks are independent
					// shares rather than parts of one whole.
					var intraTableTotal = geoTimers.SumProperDouble();

					foreach (var geoTimerRow in geoTimers.ProperDataRows)
					{
						var label = geoTimerRow.Field<string>(0);
						var newRow = typeSourceAndGeoPercentsTable.Rows.Add();
						newRow["X"] = label;
						IndentLabel(newRow, "X");

						foreach (var geoColumn in geoTimers.DataColumns)
						{
							var data = geoTimerRow.Get<double>(geoColumn.ColumnName);
							double fraction = 0;
							if (intraTableTotal > 0)
							{
								fraction = data/intraTableTotal;
							}
							var percent = fraction*100;
							newRow[geoColumn.ColumnName] = percent;
						}
					}
				}

				typeSourceAndGeoPercentsTable.AddGrandTotalPercentColumn();
				// The number of source rows is passed to AddGrandTotalRow.
				typeSourceAndGeoPercentsTable.AddGrandTotalRow(sourceTimers.ProperDataRows.Count());
			}
			// Colours are applied even when the table came from LoadSheetTable.
			typeSourceAndGeoPercentsTable.ApplyProperDataCellColors(GetColorFactory());

			if (output)
				AddSlideTable(typeSourceAndGeoPercentsTable);

			return (typeSourceAndGeoPercentsTable);
		}

		private void AddCountries()
		{
			// Delegates to the shared countries builder under section number "3.3".
			AddCountries("3.3");
		}

		private void AddPageDepths()
		{
			// Page depths are reported as standard visits split by ga:pageDepth under section
			// "4.2".
			if (!AnalyticsFile.IncludeSectionPageDepths) return;
			AddStandardsVisits("4.2", "Number of pages viewed", "ga:pageDepth");
		}

		/// <summary>
		/// Downloads visits per page depth into _mPageDepths and its split counterpart. It returns
		/// true only when the main table is non-null.
		/// </summary>
		private bool DownloadPageDepthsData()
		{
			var dim = "dimensions=ga:pageDepth";
			var met = "metrics=ga:visits";
			var query = dim + "&" + met;
			var builder = new QueryBuilder(query);
			ReportTable table;
			ReportTable splitTable;
			DownloadTables(builder.ToString(), out table, out splitTable, "Page depths");
			_mPageDepths = table;
			_mPageDepthsForSplit = splitTable;
			return _mPageDepths != null;
		}

		private void AddTimeOnSiteSources()
		{
			// The section is skipped entirely when the file does not include it.
			if (!AnalyticsFile.IncludeSectionTimeOnSiteSources) return;

			DoTimeOnSiteSources();
		}

		/// <summary>
		/// Stops after opening the slide when CheckROP or CheckGeos fails. Otherwise it builds the
		/// Period table, keeps it in _mTimeOnSiteSources and runs the non-split chi test. With a
		/// time split it also builds the Split table, outputs their difference and optionally both
		/// inputs and the chi split comparisons.
		/// </summary>
		private void DoTimeOnSiteSources()
		{
			OpenSectionSlide("7.9 Time - Geo(s)/Visit types and Sources");
			if (!CheckROP())
				return;
			if (!CheckGeos())
				return;

			var semiIntermediate = OutputBaseAndSplitTablesForSection7;

			AddROPInfo();

			ReportTable sourceGeoTable;
			ReportTable splitSourceGeoTable;
			// The second out value is the visit-types-by-geo table from GenerateTimeOnSiteSources,
			// despite the local's name.
			var computedTable = GenerateTimeOnSiteSources(OverTime.Period, semiIntermediate, out sourceGeoTable, out splitSourceGeoTable);
			_mTimeOnSiteSources = computedTable;
			AddSection7NonSplitChiTest(computedTable, sourceGeoTable, splitSourceGeoTable);

			if (AnalyticsFile.HasTimeSplit)
			{
				ReportTable sourceGeoTable2;
				ReportTable splitSourceGeoTable2;
				var computedTable2 = GenerateTimeOnSiteSources(OverTime.Split, semiIntermediate, out sourceGeoTable2, out splitSourceGeoTable2);
				// The difference is computed from the Split table against the Period table. The
				// two inputs are shown only when IncludeIntermediateTables is set.
				var difference = computedTable2.ComputeDifferenceTable(computedTable);
				difference.ApplyDifferenceDataCellColors(GetColorFactory());
				AddSlideTable(difference);
				if (IncludeIntermediateTables)
				{
					AddSlideTable(computedTable);
					AddSlideTable(computedTable2);
				}

				if (AnalyticsFile.ApplyStatistics)
				{
					// Compares the Period and Split base tables pairwise. The second pair is
					// compared only when its Period table is non-null.
					AddSection7ChiSplitTables(sourceGeoTable, sourceGeoTable2);
					if (splitSourceGeoTable != null)
					{
						AddSection7ChiSplitTables(splitSourceGeoTable, splitSourceGeoTable2);
					}
				}
			}
		}

		/// <summary>
		/// Builds average time on site in minutes for sources by geo and for visit types by geo,
		/// then merges both into one table with a "Sources" block and a "Visit Types" block plus an
		/// "Avg" column. sourceGeos and timerGeos return the two base tables.
		/// </summary>
		private ReportTable GenerateTimeOnSiteSources(OverTime overtime, bool semiIntermediate, out ReportTable sourceGeos, out ReportTable timerGeos)
		{
			var prefix = GetSection7Prefix(overtime);

			sourceGeos = null;
			timerGeos = null;

			// Sources and Geo(s)

			var metric = "ga:visits";
			// By default times are averaged per visit. When ROP is not included, the download
			// range excludes ROP and the divisor becomes ga:pageviews.
			var range = RestOfMode.NA;
			if (!AnalyticsFile.IncludeROP)
			{
				range = RestOfMode.ExcludeROP;
				metric = "ga:pageviews";
			}
			// Passed as null to both geographic downloads below.
			string[] rows = null;

			var sourceAndGeoTable = new ReportTable(prefix + "Sources and Geo(s)");
			sourceGeos = sourceAndGeoTable;

			if (!LoadSheetTable(sourceAndGeoTable))
			{
				sourceAndGeoTable.AddLabelsColumn("Source");
				sourceAndGeoTable.DefaultColumnWidth = "100px";
				sourceAndGeoTable.DefaultDecimalCount = 1;
				sourceGeos = sourceAndGeoTable;

				foreach (var medium in AnalyticsFile.QueryMediaWithROS)
				{
					var mediumLabel = medium.UIName;
					var mediumRow = sourceAndGeoTable.Rows.Add();
					mediumRow["Source"] = mediumLabel;

					var geoTables = DownloadGeographicAreasDataForMedium(medium, overtime, range, rows);
					foreach (var geoTable in geoTables)
					{
						// Each geo table becomes a column named after its short name.
						var columnNameAndTitle = sourceAndGeoTable.AcquireDataColumn<double>(geoTable.ShortTableName);
						var avgUnits = geoTable.SumInt(metric);
						var avgTime = geoTable.SumInt("ga:timeOnSite");
						var avgTimeOnSitePerUnit = 0d;
						if (avgUnits != 0)
						{
							// Example: 1800 seconds of ga:timeOnSite over 10 units gives 180
							// seconds, stored as 180/60 = 3.0 minutes. Zero units leave the cell
							// at 0.
							avgTimeOnSitePerUnit = (double) avgTime/avgUnits;
						}
						// Besides the minute value, the raw unit and time sums are stored in the
						// cell's style properties under their metric names. These same two names
						// are passed to AddAverageColumnAndRow below.
						mediumRow[columnNameAndTitle] = avgTimeOnSitePerUnit/60;
						((Dictionary<string, object>) (sourceAndGeoTable.AcquireCellStyle(columnNameAndTitle, mediumRow).Properties))[metric] = avgUnits;
						((Dictionary<string, object>) (sourceAndGeoTable.AcquireCellStyle(columnNameAndTitle, mediumRow).Properties))["ga:timeOnSite"] = avgTime;
					}
				}
				AddAverageColumnAndRow(sourceAndGeoTable, metric, "ga:timeOnSite");
			}

			// Shown as an intermediate table only when both semiIntermediate and
			// IncludeAllIntermediateTables are set.
			if (semiIntermediate && IncludeAllIntermediateTables)
				AddDelayedIntermediateTable(sourceAndGeoTable.LongTableName, sourceAndGeoTable);

			// Runs whether sourceGeos was loaded or computed. Its return value is not used here.
			GenerateAverageTable(sourceGeos, prefix + "Sources and Geo(s) - Visits/TimeOnSite", metric, "ga:timeOnSite");

			// Geo(s) and Visit Types

			var geoAndVisitTypesTable = new ReportTable(prefix + "Visit Types and Geo(s)");
			timerGeos = geoAndVisitTypesTable;
			if (!LoadSheetTable(geoAndVisitTypesTable))
			{
				geoAndVisitTypesTable.DefaultColumnWidth = "100px";
				geoAndVisitTypesTable.DefaultDecimalCount = 1;
				geoAndVisitTypesTable.AddLabelsColumn("Type", "Type");
				foreach (var timer in GetTimers())
				{
					var timerLabel = timer.Name;
					var timerRow = geoAndVisitTypesTable.Rows.Add();
					timerRow["Type"] = timerLabel;

					var geoTables = DownloadGeographicAreasDataForTimer(timer, overtime, range, rows);
					foreach (var geoTable in geoTables)
					{
						// Same per-cell computation as the sources table, with one row per timer
						// instead of per medium.
						var columnNameAndTitle = geoAndVisitTypesTable.AcquireDataColumn<double>(geoTable.ShortTableName);
						var avgUnits = geoTable.SumInt(metric);
						var avgTime = geoTable.SumInt("ga:timeOnSite");
						var avgTimeOnSitePerUnit = 0d;
						if (avgUnits != 0)
						{
							avgTimeOnSitePerUnit = (double) avgTime/avgUnits;
						}
						timerRow[columnNameAndTitle] = avgTimeOnSitePerUnit/60;
						((Dictionary<string, object>) (geoAndVisitTypesTable.AcquireCellStyle(columnNameAndTitle, timerRow).Properties))[metric] = avgUnits;
						((Dictionary<string, object>) (geoAndVisitTypesTable.AcquireCellStyle(columnNameAndTitle, timerRow).Properties))["ga:timeOnSite"] = avgTime;
					}
				}
				AddAverageColumnAndRow(geoAndVisitTypesTable, metric, "ga:timeOnSite");
			}
			if (semiIntermediate && IncludeAllIntermediateTables)
				AddDelayedIntermediateTable(geoAndVisitTypesTable.LongTableName, geoAndVisitTypesTable);

			var computedTable = new ReportTable("Time - Geo(s)/Visit types and Sources") {LongTableName = prefix + "Time - Geo(s)/Visit types and Sources"};

			if (!LoadSheetTable(computedTable))
			{
				computedTable.AddLabelsColumn("X", "");
				computedTable.DefaultColumnWidth = "100px";
				computedTable.DefaultDecimalCount = 1;

				// Columns, including "Avg", come from sourceGeos. Visit-type rows therefore fill
				// only the columns whose names exist in both base tables.
				computedTable.AddDataColumns(sourceGeos);
				computedTable.AddColumnDefinitionFrom(sourceGeos, "Avg");

				computedTable.RowSectionHeaders[computedTable.Rows.Count] = "Sources";
				foreach (var medium in AnalyticsFile.QueryMediaWithROS)
				{
					var label = medium.UIName;
					var newRow = computedTable.Rows.Add();
					newRow["X"] = label;
					IndentLabel(newRow, "X");
					// Single throws when no row, or more than one row, has this medium's label in
					// "Source". Labels must therefore match one row each, including for a loaded
					// table.
					var sourceTimerRow = sourceGeos.DataRows.Single(p => (((string) p.Field<string>("Source")) == label));
					foreach (var column in computedTable.DataColumns)
					{
						newRow[column.ColumnName] = sourceTimerRow[column.ColumnName];
					}
					newRow["Avg"] = sourceTimerRow["Avg"];
				}

				computedTable.RowSectionHeaders[computedTable.Rows.Count] = "Visit Types";
				var grandTotal = timerGeos.GetBottomRightTotal<double>();
				// Visit-type rows follow the order of timerGeos' proper data rows and are matched
				// back by the "Type" column, which must also be unique.
				foreach (var name in timerGeos.ProperDataRows.Select(p => p[0].ToString()))
				{
					var newRow = computedTable.Rows.Add();
					newRow["X"] = name;
					IndentLabel(newRow, "X");

					var geoTimerRow = timerGeos.DataRows.Single(p => p.Field<string>("Type") == name);
					foreach (var column in computedTable.DataColumns)
					{
						newRow[column.ColumnName] = geoTimerRow[column.ColumnName];
					}
					newRow["Avg"] = geoTimerRow["Avg"];
				}

				// Footer rows, such as the averages row, come from the sources table only.
				computedTable.AddFooterRowsFrom(sourceGeos);
			}
			computedTable.ApplyProperDataCellColors(GetColorFactory());
			// A second colouring pass is applied to the "Avg" column alone, apart from the data
			// columns.
			computedTable.ApplyProperDataCellColors(GetColorFactory(), new[] {"Avg"});

			// Only output here when semiIntermediate is set. The caller still receives the table
			// either way.
			if (semiIntermediate)
				AddSlideTable(computedTable);

			return (computedTable);
		}

		/// <summary>
		/// Lists keywords with their visits, and with split visits when a split exists that is not
		/// on sources. It then sorts, ranks and converts to percents, caps the visible rows, and
		/// charts the percent columns before adding the table.
		/// </summary>
		private void AddSearchWords()
		{
			if (!AnalyticsFile.IncludeSectionSearchWords) return;

			OpenSectionSlide("2.5 Search words");

			if (!CheckNonPagesSplit())
				return;

			// Split columns are shown only when a split exists and it does not split on sources.
			var showSplit = AnalyticsFile.HasSplit && AnalyticsFile.SplitMethod != SplitMethod.SplitOnSources;
			var table = new ReportTable("Search words");

			if (!LoadSheetTable(table))
			{
				// Read values:
				DownloadSearchWordsData();
				// The download result is cached in _mSearchWords, so repeated calls reuse it.
				var preTable = _mSearchWords;
				var preTableForSplit = _mSearchWordsForSplit;

				// Compute maps:
				var words = new Dictionary<string, string>();

				// The words dictionary collects keywords from both the main and split tables, so a
				// keyword present in only one still gets a row.
				var visitsMap = new Dictionary<string, int>();
				foreach (var row in preTable.DataRows)
				{
					var word = row.Field<string>("ga:keyword");
					// Rows whose keyword IsNull reports as null are skipped.
					if (word.IsNull()) continue;
					var visits = row.Field<int>("ga:visits");

					// If a keyword appears in several rows, the last row's visits overwrite the
					// earlier ones.
					visitsMap[word] = visits;
					words[word] = word;
				}

				var splitVisitsMap = new Dictionary<string, int>();
				if (preTableForSplit != null)
				{
					foreach (var row in preTableForSplit.DataRows)
					{
						var word = row.Field<string>("ga:keyword");
						if (word.IsNull()) continue;
						var visits = row.Field<int>("ga:visits");

						splitVisitsMap[word] = visits;
						words[word] = word;
					}
				}

				// Create table:
				table.DefaultDecimalCount = 0;
				table.DefaultColumnWidth = "60px";
				table.ColumnHeaders["Visits%"] = "%";
				table.ColumnWidths["Word"] = "200px";
				table.AddRankingColumn();
				table.AddLabelsColumn("Word", "Word");
				table.AddDataColumn<double>("Visits%", VisitsPercentLabel);
				table.ColumnDecimalCounts["Visits%"] = 0;
				if (showSplit)
					table.AddDataColumn<double>("Split%", SplitPercentLabel);
				table.AddDataColumn<int>("Visits", VisitsLabel);
				if (showSplit)
					table.AddDataColumn<int>("Split", SplitLabel);

				foreach (var word in words.Keys)
				{
					var newRow = table.Rows.Add();
					newRow["Word"] = word.GetStringValue(SharedStrings.NotSet);
					// A keyword absent from one map gets 0 in that column, e.g. a keyword seen
					// only in the split table shows Visits 0.
					if (visitsMap.ContainsKey(word))
					{
						newRow["Visits"] = visitsMap[word];
					}
					else
					{
						newRow["Visits"] = 0;
					}
					if (showSplit)
					{
						if (splitVisitsMap.ContainsKey(word))
						{
							newRow["Split"] = splitVisitsMap[word];
						}
						else
						{
							newRow["Split"] = 0;
						}
					}
				}

				// Compute percents:
				table.Sort("Visits DESC, Word");
				table.SetRankingColumn();
				table.SetPercentColumn(table.Columns["Visits"], "Visits%");
				if (showSplit)
					table.SetPercentColumn(table.Columns["Split"], "Split%");

				// Add grand total row:
				table.TotalRowLabelColumn = "Word";
				table.AddGrandTotalRow();

				// Only the first min(row count, NumberOfObservations) rows are shown. For example,
				// 40 rows with a limit of 25 show 25.
				table.MaxOutputCount = Math.Min(table.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);

				if (showSplit)
					SetStandardSplitHeaders(table);

				if (showSplit && AnalyticsFile.ApplyStatistics)
					AddChiSquareColumnTo(table, "Visits", "Split");
			}

			// When UnsupportedReportSheetTable is set, the chart and slide table are skipped
			// entirely.
			if (UnsupportedReportSheetTable)
				return;

			// Chart:

			var columns = new StringList {"Visits%"};
			if (showSplit)
				columns.Add("Split%");

			var chart = new CustomChart
				{
					MaxDataCount = table.MaxOutputCount,
					DataAxisTitle = "Visits (in %)",
					DataAxisMinimum = 0,
					DataAxisMaximum = 100,
					Type = AnalyticsFile.DefaultChartType
				};

			// Bar charts label points by word. Other chart types use the ranking number.
			if (chart.Type == CustomChart.ChartType.Bar)
				chart.LabelsColumn = "Word";
			else
			{
				chart.LabelsColumn = "Ranking";
			}

			chart.Width = ChartWidth;
			chart.Height = ChartHeight;
			chart.Series = columns;
			chart.SerieTitles = table.DataSerieTitles;
			chart.DataTable = table;
			// The chart suffix is 1 when split columns are charted, otherwise 0.
			AddChart(chart, (ChartSuffix) (showSplit?1:0));

			// Other:
			AddSlideTable(table);
		}

		/// <summary>
		/// Downloads visits per ga:keyword for the primary dates, capped via
		/// SetMaxNumberOfObservations. It returns early once _mSearchWords is set, and a null
		/// result leaves it to be retried on the next call.
		/// </summary>
		private void DownloadSearchWordsData()
		{
			if (_mSearchWords != null) return;

			var dim = "dimensions=ga:keyword";
			var met = "metrics=ga:visits";
			var query = dim + "&" + met;
			var builder = GetRawQueryWithPrimaryDates(query);
			builder.SetMaxNumberOfObservations("ga:visits", AnalyticsFile.NumberOfObservations);

			ReportTable table;
			ReportTable tableForSplit;
			DownloadTablesForMediaSections(builder.ToString(), out table, out tableForSplit, "Search words");

			_mSearchWords = table;
			_mSearchWordsForSplit = tableForSplit;
		}

		private void AddTypesOfVisits()
		{
			if (!AnalyticsFile.IncludeSectionTypesOfVisits) return;

			// Delegates to the shared visit-types builder under section number "1.3".
			AddTypesOfVisits("1.3");
		}

		/// <summary>
		/// Adds one subsection per selected page or category, numbered 5.4.1, 5.4.2 and so on. From
		/// the second path onward the slide is continued rather than a new one opened.
		/// </summary>
		private void AddGeographicVisitsOverTimePerPage()
		{
			if (!AnalyticsFile.IncludeSectionGeographicAreasOverTimePerPage) return;

			OpenSectionSlide("5.4 Selected page(s) and Geo(s)");
			if (!CheckSelectedPagesOrCategories())
				return;
			if (!CheckGeos())
				return;

			var simple = AnalyticsFile.ReportSheet == null;

			var i = 1;
			var slides = 0;
			var pageMetric = "ga:pageviews";
			var visitsMetric = "ga:visits";
			foreach (var path in AnalyticsFile.PagesAndCategories)
			{
				// Reset for each path so each subsection decides its own description and
				// explanation.
				HasSectionDescription = false;
				HasSectionExplanation = false;
				var prefix = "5.4.{0}".Fmt(i);
				var subTitle = " - " + path;
				var title = DownloadTitle(path);
				if (slides > 0)
					Writer.ContinueSlide();
				AddSection3($"{prefix} {path.ToLinkString(title)}");
				Writer.SetSubTitle();
				slides++;

				ReportTableSet tables = null;
				// Geographic tables are downloaded only when there is no ReportSheet. Otherwise
				// null is passed on to AddGeographicAreasOverTime.
				if (simple)
				{
					tables = DownloadGeographicAreasDataFor(path, OverTime.PeriodAndSplitOverTime, pageMetric, visitsMetric);
				}
				AddGeographicAreasOverTime(prefix, subTitle, tables, (string) pageMetric, (string) visitsMetric);

				i++;
			}
		}

		private void AddPageViewsGeos()
		{
			if (!AnalyticsFile.IncludeSectionPageViewsGeos) return;

			DoPageViewsGeos();
		}

		/// <summary>
		/// Follows the same Period, Split and difference sequence as the time-on-site section,
		/// using GeneratePageViewsGeos and keeping the Period table in _mPageViewsSources.
		/// </summary>
		private void DoPageViewsGeos()
		{
			OpenSectionSlide("7.6 Pageviews - Geo(s)/Visit types and Sources");
			if (!CheckROP())
				return;
			if (!CheckGeos())
				return;

			var semiIntermediate = OutputBaseAndSplitTablesForSection7;

			AddROPInfo();

			ReportTable sourceGeoTable;
			ReportTable splitSourceGeoTable;
			var computedTable = GeneratePageViewsGeos(OverTime.Period, semiIntermediate, out sourceGeoTable, out splitSourceGeoTable);
			_mPageViewsSources = computedTable;
			AddSection7NonSplitChiTest(_mPageViewsSources, sourceGeoTable, splitSourceGeoTable);

			if (AnalyticsFile.HasTimeSplit)
			{
				ReportTable sourceGeoTable2;
				ReportTable splitSourceGeoTable2;
				var computedTable2 = GeneratePageViewsGeos(OverTime.Split, semiIntermediate, out sourceGeoTable2, out splitSourceGeoTable2);
				// The difference is taken against _mPageViewsSources, which holds the same table
				// as computedTable.
				var difference = computedTable2.ComputeDifferenceTable(_mPageViewsSources);
				difference.ApplyDifferenceDataCellColors(GetColorFactory());
				AddSlideTable(difference);
				if (IncludeIntermediateTables)
				{
					AddSlideTable(computedTable);
					AddSlideTable(computedTable2);
				}

				if (AnalyticsFile.ApplyStatistics)
				{
					AddSection7ChiSplitTables(sourceGeoTable, sourceGeoTable2);
					if (splitSourceGeoTable != null)
					{
						AddSection7ChiSplitTables(splitSourceGeoTable, splitSourceGeoTable2);
					}
				}
			}
		}
	}
}
#pragma warning disable 618
