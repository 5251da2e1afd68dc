/*
 * Builds report sections on visit and pageview counts per traffic medium, and on
 * pageviews-per-visit ratios by visit type and geographic area. AddVistors turns a downloaded
 * source table into an absolute per-medium table over time intervals and derives a percentage
 * table from it. It charts the percentages and, when statistics apply, adds t-test and correlation
 * tables. DownloadVisitorsData fetches the visitors tables once and keeps them in shared fields.
 * DoPageViewsSources calls GeneratePageViewsSources for the period and, with a time split, for the
 * split, then shows their difference. Ratio cells carry their raw visits and pageviews sums in
 * cell-style properties, which AddAverageColumnAndRow and GenerateAverageTable read back.
 */
#region Header

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using BELRIDOR.ChartLibrary;
using System.Windows.Controls;
using System.Data;

#endregion

namespace BELRIDOR.WebAnalyticsLibrary
{
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
    {
        protected List<ReportTable> _m4_2_ZipTables = new List<ReportTable>();

        public ReportComposer(ExecContext exe, ReportType t, IUrl target, TeldedorWebAnalyticsFile afile, DataFeed feed) : base(exe, t, target, afile, feed)
        { }

        protected override int GetSectionCount()
        {
            // Conditionals WILL NEVER change the list of sections!!!
            // That is an explicit invariant of WebAnalytics 

            return 37;
        }

        /// <summary>
        /// Emits, in order: the percent chart, the percent and absolute intermediate tables, then
        /// the optional t-test and correlation slides, and finally estimated-data notes for both
        /// sources. An UnsupportedReportSheetTable after either table's label preparation stops the
        /// method early.
        /// </summary>
        private void AddVistors(string prefix, string suffix, ReportTable src, ReportTable splitsrc, string metric, string normmetric)
        {
            // Heading level for the intermediate tables is the number of dots in the prefix plus
            // one, so a prefix of "1.5" gives level 2.
            int level = prefix.ToCharArray().Count(ch => ch == '.') + 1;
            string unit = "visits";
            // Only the exact metric "ga:pageviews" switches the unit word; any other metric is
            // labelled as visits in titles and the axis.
            if (metric == "ga:pageviews")
            {
                unit = "pageviews";
            }
            bool includeSplit = false;
            // This flag gates the TotalVisits column, the normalized columns, the second chart
            // axis, and the t-test and correlation tables.
            bool applyStatistics = AnalyticsFile.ApplyStatistics && !includeSplit;
            string timeColumn = "Time";

            // With unit "visits" and an empty suffix the title becomes "Sum of visits per medium";
            // the suffix keeps titles of repeated calls apart.
            ReportTable absolute = new ReportTable("Sum of {0} per medium{1}".Fmt(unit, suffix));
            // When LoadSheetTable returns true, the whole build block is skipped and the table is
            // used as LoadSheetTable left it.
            if (!LoadSheetTable(absolute))
            {
                absolute.MaxOutColumnCharCount = 25;
                absolute.DefaultColumnWidth = "110px";
                if (includeSplit)
                {
                    absolute.DefaultColumnWidth = "auto";
                }
                absolute.AddIndexColumn();
                absolute.AddLabelsColumn(timeColumn, AnalyticsFile.UIGranularity, "60px");
                // One int column per medium in QueryMediaWithROS, keyed by the medium's Name and
                // titled from its UIName.
                foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                {
                    string uiName = medium.UIName;
                    absolute.AddDataColumn<int>(medium.Name, ToCount(uiName));
                    if (includeSplit)
                    {
                        string splitColumn = medium + "Split";
                        absolute.AddDataColumn<int>(splitColumn, ToSplitCount(uiName));
                    }
                }
                absolute.AddGrandTotalColumn();
                // TotalVisits is only created when a normalizing metric is given; the row loop
                // below and the t-test use the same condition.
                if (normmetric != null && applyStatistics)
                {
                    absolute.AddTotalsColumn<double>("TotalVisits", VisitsLabel, "80px");
                }

                // One row per time interval; each medium cell is filled from the raw source rows
                // for that interval.
                foreach (string time in _mTimeRangeIntervals)
                {
                    DataRow row = absolute.Rows.Add();
                    row[timeColumn] = time;
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        // Sums the metric over source rows that match both the interval and the
                        // medium; with no matching rows the cell is 0.
                        int count = GetRows(src)
                            .Where(p => MatchesTime(p, time) && HasMedium(p, medium))
                            .Sum(p => p.Get<int>(metric));
                        row[medium.Name] = count;
                        if (includeSplit)
                        {
                            string splitColumn = medium + "Split";
                            int splitCount = GetRows(splitsrc)
                                .Where(p => MatchesTime(p, time) && HasMedium(p, medium))
                                .Sum(p => p.Get<int>(metric));
                            row[splitColumn] = splitCount;
                        }
                    }
                    if (normmetric != null && applyStatistics)
                    {
                        // Sums the normalizing metric over all media for the interval, giving a
                        // visits base even when the main metric is pageviews.
                        int totalVisits = GetRows(src)
                            .Where(p => MatchesTime(p, time))
                            .Sum(p => p.Get<int>(normmetric));
                        row["TotalVisits"] = totalVisits;
                    }
                }
                // The grand total can only be set after every medium cell of every row is written,
                // and the total row is appended last.
                absolute.SetGrandTotalColumn();
                absolute.AddGrandTotalRow();
            }
            PrepareChartLabels(absolute);
            if (UnsupportedReportSheetTable)
            {
                return;
            }

            StringList normSeries = new StringList();
            ReportTable percent = new ReportTable("Sum of {0} in % per medium{1}".Fmt(unit, suffix));
            if (!LoadSheetTable(percent))
            {
                percent.MaxOutColumnCharCount = 25;
                percent.DefaultColumnWidth = "110px";
                if (includeSplit)
                {
                    percent.DefaultColumnWidth = "auto";
                }
                percent.AddIndexColumn();
                percent.AddLabelsColumn(timeColumn, AnalyticsFile.UIGranularity, "60px");
                foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                {
                    string uiName = medium.UIName;
                    percent.AddDataColumn<int>(medium.Name, ToPercent(uiName));
                    percent.DataSerieTitles[medium.Name] = uiName;
                    if (includeSplit)
                    {
                        string splitColumn = medium + "Split";
                        percent.AddDataColumn<int>(splitColumn, ToSplitPercent(uiName));
                    }
                }

                // Percent rows are derived from the absolute table's proper data rows, so they
                // follow its intervals and use its grand total per row.
                foreach (DataRow sourceRow in absolute.ProperDataRows)
                {
                    DataRow row = percent.Rows.Add();
                    row[timeColumn] = sourceRow[timeColumn];
                    double total = sourceRow.Field<double>(absolute.GrandTotalColumn);
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        int count = sourceRow.Field<int>(medium.Name);
                        double share = 0d;
                        // A zero total leaves the share at 0 instead of dividing by zero. Example:
                        // count 30 of total 120 gives 0.25, stored as 25.
                        if (total > 0d)
                        {
                            share = count / total;
                        }
                        row[medium.Name] = share * 100d;
                        if (includeSplit)
                        {
                            string splitColumn = medium + "Split";
                            int splitCount = sourceRow.Field<int>(splitColumn);
                            double splitShare = 0d;
                            if (total > 0d)
                            {
                                splitShare = splitCount / total;
                            }
                            row[splitColumn] = splitShare * 100d;
                        }
                    }
                }
                percent.AddGrandTotalPercentColumn();
                if (applyStatistics)
                {
                    // NormTotal is normalized from the absolute Total column and recorded in
                    // normSeries so it is plotted on the second axis, not the percent axis.
                    percent.AddDataColumn<double>("NormTotal", "Total(n)", "70px");
                    percent.ColumnDecimalCounts["NormTotal"] = 1;
                    percent.SetNormalizedColumn(absolute, "Total", "NormTotal");
                    normSeries.Add("NormTotal");
                    if (normmetric != null)
                    {
                        // NormVisits is added to the table only; it is not put in normSeries and
                        // is removed from the chart series further down.
                        percent.AddDataColumn<double>("NormVisits", "Visits(n)", "70px");
                        percent.ColumnDecimalCounts["NormVisits"] = 1;
                        percent.SetNormalizedColumn(absolute, "TotalVisits", "NormVisits");
                    }
                }
                // The average row is added after all columns exist so it covers the normalized
                // columns as well.
                percent.AddAverageRow();
            }
            PrepareChartLabels(percent);
            if (UnsupportedReportSheetTable)
            {
                return;
            }

            // The primary series are the percent table's data series minus the normalized ones,
            // keeping the 0–100 axis for medium shares.
            StringList chartSeries = new StringList(percent.DataSeries).Subtract(normSeries);
            chartSeries.Remove("NormVisits");

            CustomChart chart = new CustomChart();
            chart.DataAxisTitle = "{0} (in %)".Fmt(unit.ToCap());
            chart.DataAxisMinimum = 0d;
            chart.DataAxisMaximum = 100d;
            // The chart holds as many data points as the percent table has proper data rows.
            chart.MaxDataCount = percent.ProperDataRows.Count();
            ((FrameworkElement)chart).Width = ChartWidth;
            ((FrameworkElement)chart).Height = ChartHeight;
            chart.Type = CustomChart.ChartType.Line;
            chart.Series = chartSeries;
            chart.SerieTitles = percent.DataSerieTitles;
            chart.LabelsColumn = percent.LabelsColumn;
            if (normSeries.Count > 0 && applyStatistics)
            {
                chart.Series2 = normSeries;
                double maxNorm = percent.MaxProperDouble(normSeries);
                // The second axis reaches at least 2; above that it gets one unit of headroom, so
                // a maximum of 3.4 gives an axis up to 4.4.
                chart.DataAxis2Maximum = maxNorm <= 2d ? 2d : maxNorm + 1d;
                chart.DataAxis2Minimum = 0d;
                chart.DataAxis2Title = "Normalized All";
                MarkStatisticsValue(metric, chart, "NormTotal");
            }
            chart.DataTable = percent;
            AddChart(chart);
            Writer.AddParagraph("");
            // Percent table first, then absolute, both at the heading level computed from the
            // prefix.
            AddIntermediateTable(level, percent);
            AddIntermediateTable(level, absolute);

            if (applyStatistics)
            {
                // The t-test table starts from the absolute table's layout; FinalizeTTest runs
                // only after every test row has been added.
                ReportTable ttest = CreateTTestTable(absolute);
                if (!LoadSheetTable(ttest))
                {
                    ttest.MaxOutColumnCharCount = 25;
                    ttest.DefaultColumnWidth = "110px";
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        // Each medium is tested over all of its source rows across intervals, then
                        // Total over all rows, then TotalVisits with the normalizing metric.
                        AddTTest(GetRows(src).Where(p => HasMedium(p, medium)), metric, ttest, medium.Name, ToTTest(medium.UIName), src.GetColumnWidthSource(medium.Name));
                    }
                    AddTTest(GetRows(src), metric, ttest, "Total", ToTTest("Total"), src.GetColumnWidthSource("Total"));
                    if (normmetric != null)
                    {
                        AddTTest(GetRows(src), normmetric, ttest, "TotalVisits", ToTTest("Visits"), src.GetColumnWidthSource("TotalVisits"));
                    }
                    FinalizeTTest(ttest);
                }
                AddSlideTable(ttest);
            }

            if (applyStatistics)
            {
                // Correlation covers the absolute table's data series plus TotalVisits, which
                // AddUnique adds only if it is not already present.
                StringList correlationSeries = new StringList(absolute.DataSeries);
                correlationSeries.AddUnique("TotalVisits");
                ReportTable correlation = base.CreateCorrelationTable((string)null, absolute, correlationSeries);
                AddSlideTable(correlation);
            }
            OutputEstimatedData(src);
            OutputEstimatedData(splitsrc);
        }

        /// <summary>
        /// Returns true at once if the visitors table is already cached. A failed download leaves
        /// _mVisitors null, so the next call tries again.
        /// </summary>
        private bool DownloadVisitorsData()
        {
            if (_mVisitors != null)
            {
                return true;
            }
            // Medium is the only dimension here; the following calls add the time dimensions,
            // including those the statistics need.
            string query = "dimensions=ga:medium&metrics=ga:visits,ga:pageviews";
            QueryBuilder builder = GetRawQueryWithTotalDates(query);
            AddTimeDimensions(builder);
            AddTimeDimensionsForStatistics(builder);
            ReportTable visitors = null;
            ReportTable visitorsSplit = null;
            // Downloads without a split and with categories-only page filtering; both out tables
            // are stored in the shared fields.
            DownloadTables(SplitMethod.NoSplit, PageFilterMode.CategoriesOnly, builder.ToString(), out visitors, out visitorsSplit, "Visitors");
            _mVisitors = visitors;
            _mVisitorsSplit = visitorsSplit;
            // Success depends only on the main table; the split table may still be null.
            return visitors != null;
        }

        /// <summary>
        /// Does nothing when the weekdays section is disabled; otherwise builds it under prefix
        /// "1.5".
        /// </summary>
        private void AddWeekdays()
        {
            if (!AnalyticsFile.IncludeSectionWeekdays)
            {
                return;
            }
            AddWeekdays("1.5");
        }

        /// <summary>
        /// Does nothing when the pageviews-sources section is disabled.
        /// </summary>
        private void AddPageViewsSources()
        {
            if (!AnalyticsFile.IncludeSectionPageViewsSources)
            {
                return;
            }
            DoPageViewsSources();
        }

        private void DoPageViewsSources()
        {
            // The section slide is opened before the ROP check, so the heading appears even when
            // the check fails and the method returns.
            OpenSectionSlide("7.5 Pageviews - Sources/Visit types and Geo(s)");
            if (!CheckROP())
            {
                return;
            }
            // Passed to GeneratePageViewsSources to decide whether each result and its source
            // tables are shown there as well.
            bool semiIntermediate = OutputBaseAndSplitTablesForSection7;
            AddROPInfo();
            AddAnalysisSectionDescriptions();

            ReportTable timerSources = null;
            ReportTable geoSources = null;
            // The period result is kept in _mPageViewsSources; its visit-type and geo tables feed
            // the non-split chi test.
            ReportTable periodTable = GeneratePageViewsSources(OverTime.Period, semiIntermediate, out timerSources, out geoSources);
            _mPageViewsSources = periodTable;
            AddSection7NonSplitChiTest(periodTable, timerSources, geoSources);

            // Split tables, their difference from the period, and the split chi tests only exist
            // when the file has a time split.
            if (AnalyticsFile.HasTimeSplit)
            {
                ReportTable splitTimerSources = null;
                ReportTable splitGeoSources = null;
                ReportTable splitTable = GeneratePageViewsSources(OverTime.Split, semiIntermediate, out splitTimerSources, out splitGeoSources);
                // Split minus period, coloured by GetColorFactory, is shown before the two tables
                // it was computed from.
                ReportTable difference = splitTable.ComputeDifferenceTable(_mPageViewsSources);
                difference.ApplyDifferenceDataCellColors(GetColorFactory());
                AddSlideTable(difference);
                if (IncludeIntermediateTables)
                {
                    AddSlideTable(periodTable);
                    AddSlideTable(splitTable);
                }
                if (AnalyticsFile.ApplyStatistics)
                {
                    AddSection7ChiSplitTables(timerSources, splitTimerSources);
                    // geoSources is null when the file has no geos, so the geo chi tables are
                    // skipped then.
                    if (geoSources != null)
                    {
                        AddSection7ChiSplitTables(geoSources, splitGeoSources);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a visit-type-by-medium table and, with geos, an area-by-medium table, each
        /// holding pageviews per visit, then merges both into one result under section headers.
        /// Both out tables are set before loading, so callers receive them whether they were loaded
        /// or built.
        /// </summary>
        private ReportTable GeneratePageViewsSources(OverTime overtime, bool semiIntermediate, out ReportTable timerSources, out ReportTable geoSources)
        {
            string sectionPrefix = GetSection7Prefix(overtime);
            timerSources = null;
            geoSources = null;
            RestOfMode restOfMode = RestOfMode.NA;
            // Without ROP in the file, the timer and area downloads are asked to exclude it.
            if (!AnalyticsFile.IncludeROP)
            {
                restOfMode = RestOfMode.ExcludeROP;
            }

            ReportTable timers = new ReportTable(sectionPrefix + "Visit Types and Sources");
            timerSources = timers;
            if (!LoadSheetTable(timers))
            {
                timers.DefaultColumnWidth = "100px";
                timers.DefaultDecimalCount = 1;
                timers.AddLabelsColumn("Type");
                foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                {
                    timers.AddDataColumn<double>(medium.Name, medium.UIName);
                }
                foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                {
                    // Each timer query downloads one table per medium; its row is looked up by the
                    // query's name, so every medium fills its own column in that row.
                    foreach (QueryBuilder query in GetTimersPerMedium(medium, overtime, restOfMode))
                    {
                        string timerName = query.Name;
                        DataRow row = timers.AcquireLabelRow(timerName);
                        string tableName = "{0} - {1}".Fmt(timerName, medium.UIName);
                        ReportTable downloaded = DownloadTable(query.ToString(), tableName, timerName, medium.Name);
                        double visits = downloaded.SumDouble("ga:visits");
                        double pageviews = downloaded.SumDouble("ga:pageviews");
                        // A medium with no visits gets ratio 0. Example: 300 pageviews over 120
                        // visits gives 2.5.
                        double ratio = 0d;
                        if (visits != 0d)
                        {
                            ratio = pageviews / visits;
                        }
                        row[medium.Name] = ratio;
                        // The raw sums are kept on the cell so averages can later be pooled as
                        // total pageviews over total visits, not as a mean of ratios.
                        timers.AcquireCellStyle(medium.Name, row).Properties["ga:visits"] = visits;
                        timers.AcquireCellStyle(medium.Name, row).Properties["ga:pageviews"] = pageviews;
                    }
                }
                AddAverageColumnAndRow(timers, "ga:visits", "ga:pageviews");
            }
            // The raw table is shown as a delayed intermediate table only when both
            // semiIntermediate and IncludeAllIntermediateTables hold.
            if (semiIntermediate && IncludeAllIntermediateTables)
            {
                AddDelayedIntermediateTable(timers.LongTableName, timers);
            }
            // Called in every case; GenerateAverageTable itself returns when intermediate tables
            // are off.
            GenerateAverageTable(timerSources, sectionPrefix + "Visit types and Sources - Pageviews/Visits", "ga:visits", "ga:pageviews");

            if (AnalyticsFile.HasGeos)
            {
                ReportTable geos = new ReportTable(sectionPrefix + "Geo(s) and Sources");
                geoSources = geos;
                if (!LoadSheetTable(geos))
                {
                    geos.DefaultColumnWidth = "100px";
                    geos.DefaultDecimalCount = 1;
                    geos.AddLabelsColumn("Area");
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        geos.AddDataColumn<double>(medium.Name, medium.UIName);
                    }
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        foreach (ReportTable area in DownloadGeographicAreasDataForMedium(medium, overtime, restOfMode))
                        {
                            // Each downloaded area table becomes a row labelled by its short table
                            // name.
                            string areaName = area.ShortTableName;
                            DataRow row = geos.AcquireLabelRow(areaName);
                            double visits = area.SumDouble("ga:visits");
                            double pageviews = area.SumDouble("ga:pageviews");
                            double ratio = 0d;
                            if (visits != 0d)
                            {
                                ratio = pageviews / visits;
                            }
                            row[medium.Name] = ratio;
                            geos.AcquireCellStyle(medium.Name, row).Properties["ga:visits"] = visits;
                            geos.AcquireCellStyle(medium.Name, row).Properties["ga:pageviews"] = pageviews;
                        }
                    }
                    AddAverageColumnAndRow(geos, "ga:visits", "ga:pageviews");
                }
                if (semiIntermediate && IncludeAllIntermediateTables)
                {
                    AddDelayedIntermediateTable(geos.LongTableName, geos);
                }
            }

            ReportTable result = new ReportTable("Pageviews - Sources/Visit types and Geo(s)");
            // Only the long name carries the section prefix; the short name stays the same for
            // period and split.
            result.LongTableName = sectionPrefix + result.TableName;
            if (!LoadSheetTable(result))
            {
                result.AddLabelsColumn("X", "");
                result.DefaultColumnWidth = "100px";
                result.DefaultDecimalCount = 1;
                foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                {
                    result.AddDataColumn<double>(medium.Name, medium.UIName);
                }
                // The Avg column definition is copied from the visit-type table, whose build adds
                // it through AddAverageColumnAndRow.
                result.AddColumnDefinitionFrom(timerSources, "Avg");

                // Headers are keyed by the current row count, so each lands above the next added
                // row. Example: after 4 visit-type rows, "Geo(s)" is keyed at 4.
                result.RowSectionHeaders[result.Rows.Count] = "Visit Types";
                foreach (DataRow sourceRow in timerSources.ProperDataRows)
                {
                    // Column 0 of a source table is its labels column.
                    string label = sourceRow.Field<string>(0);
                    DataRow row = result.Rows.Add();
                    row["X"] = label;
                    IndentLabel(row, "X");
                    foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                    {
                        row[medium.Name] = sourceRow[medium.Name];
                    }
                    row["Avg"] = sourceRow["Avg"];
                }

                if (AnalyticsFile.HasGeos)
                {
                    result.RowSectionHeaders[result.Rows.Count] = "Geo(s)";
                    foreach (DataRow sourceRow in geoSources.ProperDataRows)
                    {
                        string label = sourceRow.Field<string>(0);
                        DataRow row = result.Rows.Add();
                        row["X"] = label;
                        IndentLabel(row, "X");
                        foreach (QueryMedium medium in AnalyticsFile.QueryMediaWithROS)
                        {
                            row[medium.Name] = sourceRow[medium.Name];
                        }
                        row["Avg"] = sourceRow["Avg"];
                    }
                }
                // Footer rows come from the visit-type table only, so the result's Average row
                // does not include the geo rows.
                result.AddFooterRowsFrom(timerSources);
            }
            // Colours are applied to the proper data cells, then separately to the Avg column.
            result.ApplyProperDataCellColors(GetColorFactory());
            result.ApplyProperDataCellColors(GetColorFactory(), new[] { "Avg" });
            if (semiIntermediate)
            {
                AddSlideTable(result);
            }
            return result;
        }

        /// <summary>
        /// Adds an Average footer row per data column and an Avg column per row, each pooled as sum
        /// of col2 over sum of col1, plus an overall value in the footer's totals cell. Input cells
        /// must carry col1 and col2 in their cell-style properties.
        /// </summary>
        private void AddAverageColumnAndRow(ReportTable dt2, string col1, string col2)
        {
            DataRow footer = dt2.AddFooterRow("Average");
            foreach (DataColumn column in dt2.DataColumns)
            {
                double sum1 = dt2.EnumerateDataColumnCellProperties<double>(column, col1).Sum();
                double sum2 = dt2.EnumerateDataColumnCellProperties<double>(column, col2).Sum();
                double average = 0d;
                if (sum1 != 0d)
                {
                    // Example: cells with visits 100 and 300 and pageviews 250 and 450 give
                    // 700/400 = 1.75; a zero visits sum gives 0.
                    average = sum2 / sum1;
                }
                // For time on site the pooled value is divided by 60, turning seconds per visit
                // into minutes.
                if (col2 == "ga:timeOnSite")
                {
                    average /= 60d;
                }
                footer[column] = average;
                // The footer keeps its sums too, so later tables can show them as raw figures.
                dt2.AcquireCellStyle(column, footer).Properties[col1] = sum1;
                dt2.AcquireCellStyle(column, footer).Properties[col2] = sum2;
            }

            // The Avg column is added after the footer loop, so that loop only covers the medium
            // columns.
            DataColumn avgColumn = dt2.AddTotalsColumn<double>("Avg", "Average", (string)null);
            dt2.ColumnDecimalCounts[avgColumn.ColumnName] = 1;
            dt2.ColumnTotalRowFunctions[avgColumn.ColumnName] = TotalFunction.Average;
            dt2.ColumnWidths[avgColumn.ColumnName] = "80px";
            foreach (DataRow row in dt2.DataRows)
            {
                double sum1 = dt2.EnumerateDataColumnCellProperties<double>(row, col1).Sum();
                double sum2 = dt2.EnumerateDataColumnCellProperties<double>(row, col2).Sum();
                double average = 0d;
                if (sum1 != 0d)
                {
                    average = sum2 / sum1;
                }
                if (col2 == "ga:timeOnSite")
                {
                    average /= 60d;
                }
                dt2.AcquireCellStyle(avgColumn, row).Properties[col1] = sum1;
                dt2.AcquireCellStyle(avgColumn, row).Properties[col2] = sum2;
                row[avgColumn] = average;
            }

            // The overall value pools every proper data cell, not the per-row or per-column
            // averages.
            double total1 = dt2.EnumerateProperDataCellProperties<double>(col1).Sum();
            double total2 = dt2.EnumerateProperDataCellProperties<double>(col2).Sum();
            double totalAverage = 0d;
            if (total1 != 0d)
            {
                totalAverage = total2 / total1;
            }
            if (col2 == "ga:timeOnSite")
            {
                totalAverage /= 60d;
            }
            dt2.AcquireCellStyle(dt2.TotalsColumn, dt2.FooterRow).Properties[col1] = total1;
            dt2.AcquireCellStyle(dt2.TotalsColumn, dt2.FooterRow).Properties[col2] = total2;
            dt2.FooterRow[dt2.TotalsColumn] = totalAverage;
        }

        /// <summary>
        /// Builds a text table whose cells read "col2 sum/ col1 sum" for each data and totals
        /// column, e.g. "1,250/\n500 ", and queues it as a delayed intermediate table.
        /// </summary>
        private void GenerateAverageTable(ReportTable sourceTimers, string tname, string col1, string col2)
        {
            if (!IncludeIntermediateTables)
            {
                return;
            }
            ReportTable table = new ReportTable(tname);
            if (!LoadSheetTable(table))
            {
                table.DefaultColumnWidth = "auto";
                table.AddColumnDefinitionFrom(sourceTimers, sourceTimers.LabelsColumn);
                foreach (DataColumn column in sourceTimers.DataColumnsIncludingTotals)
                {
                    // Columns are strings, since each cell holds two formatted numbers, and are
                    // right-aligned to read like numeric columns.
                    table.Columns.Add(column.ColumnName, typeof(string));
                    table.ColumnHeaderAlignments[column.ColumnName] = TextAlignment.Right;
                    table.ColumnAlignments[column.ColumnName] = TextAlignment.Right;
                }
                foreach (DataRow sourceRow in sourceTimers.DataRows)
                {
                    DataRow row = table.Rows.Add();
                    row[table.LabelsColumn] = sourceRow[sourceTimers.LabelsColumn];
                    foreach (DataColumn column in sourceTimers.DataColumnsIncludingTotals)
                    {
                        // A property that cannot be read as a double shows as -1.
                        double value2 = Value.GetDoubleValue(sourceTimers.AcquireCellStyle(column, sourceRow).Properties[col2], -1d);
                        double value1 = Value.GetDoubleValue(sourceTimers.AcquireCellStyle(column, sourceRow).Properties[col1], -1d);
                        row[column.ColumnName] = "{0}/\n{1} ".Fmt(value2.ToString("N0"), value1.ToString("N0"));
                    }
                }
            }
            // Queued whether the table was loaded or built here.
            AddDelayedIntermediateTable(tname, table);
        }
    }
}
