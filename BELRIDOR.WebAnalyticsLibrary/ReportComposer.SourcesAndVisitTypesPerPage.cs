/*
 * Builds three report sections: traffic by medium ("Sources"), organic search engines, and visit
 * types over time for each selected page or category. Each table is first requested from the
 * report sheet through LoadSheetTable. Only when that returns false is the table built from
 * downloaded data: sum visits per label across the main and optional split results, sort, rank,
 * add percentages, cap the output rows and add totals. Unless UnsupportedReportSheetTable is set,
 * a chart and the table are then added to the slide. Search engine results are cached in
 * _mSearchEngines and _mSearchEnginesForSplit, and the time intervals come from the shared
 * _mTimeRangeIntervals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    ///   Wraps the ReportComposerBase with custom behavior.
    /// </summary>
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
    {
        // Section 3 Media

        private void AddMedia(string section)
        {
            // Receive the main and split downloads; a null splitTable is treated as the no-split
            // case throughout the table-building block.
            ReportTable table, splitTable;
            bool hasChartSplit;

            OpenSectionSlide("{0} Sources".Fmt(section));

            const string dim = "ga:medium";

            // Only the chart series depend on hasChartSplit, while the table adds split columns
            // whenever splitTable is non-null. With SplitOnSources, the table can therefore show
            // Split columns while the chart plots only Visits%.
            hasChartSplit = AnalyticsFile.HasSplit && (AnalyticsFile.SplitMethod != SplitMethod.SplitOnSources);

            //All media
            ReportTable mediaTable = new ReportTable("Sources");
            // On a false result the table is computed from a fresh download; otherwise the loaded
            // table is used unchanged and this whole block is skipped.
            if (LoadSheetTable(mediaTable) == false)
            {
                var queryBuilder = new QueryBuilder();
                queryBuilder.SetSingleDimension(dim);
                queryBuilder.SetMetrics("ga:visits");

                DownloadTablesForMediaSections(queryBuilder.ToString(), out table, out splitTable, "Media");

                // Rows cover the union of distinct mediums from both results, with AddUnique
                // preventing duplicates. A medium seen only in split data still gets a row, with a
                // Visits sum of 0.
                StringList media = new StringList((from p in table.DataRows select p.Field<string>(dim)).Distinct());
                if (splitTable != null)
                {
                    (from p in splitTable.DataRows select p.Field<string>(dim)).Distinct().ToList().ForEach(dl => media.AddUnique(dl));
                }

                mediaTable.DefaultColumnWidth = "60px";
                mediaTable.ColumnWidths["Medium"] = "200px";
                mediaTable.AddRankingColumn();
                mediaTable.AddLabelsColumn("Medium", "Source");
                // Percent columns come before the count columns they are later derived from; split
                // columns exist only when split data was returned, matching the headers set below.
                mediaTable.AddDataColumn<int>("Visits%", VisitsPercentLabel);
                if (splitTable != null)
                {
                    mediaTable.AddDataColumn<int>("Split%", SplitPercentLabel);
                }
                mediaTable.AddDataColumn<int>("Visits", VisitsLabel);
                if (splitTable != null)
                {
                    mediaTable.AddDataColumn<int>("Split", SplitLabel);
                }

                if (splitTable != null)
                {
                    SetStandardSplitHeaders(mediaTable);
                }
                foreach (string m in media)
                {
                    DataRow row = mediaTable.Rows.Add();
                    // The displayed label is the QueryMedium UI name, but matching uses the raw
                    // value m. For example, two rows for m with 10 and 5 visits give Visits = 15.
                    row["Medium"] = (new QueryMedium(m)).UIName;
                    row["Visits"] = table.DataRows.Where(p => p.Field<string>(dim) == m).Sum(p => p.Field<int>("ga:visits"));
                    if (splitTable != null)
                    {
                        row["Split"] = splitTable.DataRows.Where(p => p.Field<string>(dim) == m).Sum(p => p.Field<int>("ga:visits"));
                    }
                }
                // Ties in visits are broken alphabetically. Sorting must precede SetRankingColumn
                // so that ranks follow the sorted order.
                mediaTable.Sort("Visits DESC, Medium");

                // complete ...
                mediaTable.SetRankingColumn();
                mediaTable.SetPercentColumn("Visits", "Visits%");
                if (splitTable != null)
                {
                    mediaTable.SetPercentColumn("Split", "Split%");
                }
                // Caps output at the smaller of the row count and NumberOfObservations; for
                // example, 12 mediums with NumberOfObservations 10 gives 10. This is computed
                // before the grand total row is added.
                mediaTable.MaxOutputCount = Math.Min(mediaTable.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
                mediaTable.TotalRowLabelColumn = "Medium";
                mediaTable.AddGrandTotalRow();
                // The chi-square column compares the Visits and Split distributions, so it needs
                // split data and enabled statistics.
                if (splitTable != null && AnalyticsFile.ApplyStatistics)
                {
                    AddChiSquareColumnTo(mediaTable, "Visits", "Split");
                }
            }

            // When the sheet table is unsupported, the section ends after its slide was opened,
            // without a chart or table.
            if (UnsupportedReportSheetTable)
                return;

            StringList series = new StringList();
            series.Add("Visits%");
            if (hasChartSplit)
            {
                series.Add("Split%");
            }

            // Chart of visits for all media
            CustomChart chart = new CustomChart();
            chart.MaxDataCount = mediaTable.MaxOutputCount;
            chart.DataAxisTitle = "Visits (in %)";
            chart.DataAxisMinimum = 0;
            chart.DataAxisMaximum = 100;
            chart.Type = AnalyticsFile.DefaultChartType;
            // Pie charts, or fewer than 10 shown rows, label by medium name; otherwise the labels
            // are rank numbers matching the table's ranking column.
            if ((chart.Type == CustomChart.ChartType.Pie) || (mediaTable.MaxOutputCount < 10))
            {
                chart.LabelsColumn = "Medium";
            }
            else
            {
                chart.LabelsColumn = "Ranking";
            }
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.SerieTitles = mediaTable.DataSerieTitles;    //header labeling is taken from this collection
            chart.Series = series;                              //defines a column's where data comes from
            chart.DataTable = mediaTable;                			//the source of the data to visualize
            // The Split suffix is used only when the split series is actually charted.
            AddChart(chart, hasChartSplit ? ChartSuffix.Split : ChartSuffix.None);

            AddSlideTable(mediaTable);
		}

        private void AddGeographicAreasOverTime()
        {
            AddGeographicAreasOverTime("3.1");
        }

        private void AddSearchEngines()
        {
            // When the section is excluded, nothing is output, not even the section slide.
            if (!AnalyticsFile.IncludeSectionSearchEngines)
                return;

            OpenSectionSlide("2.4 Search engines");

            // When this check fails, the section stops right after its slide is opened.
            if (!CheckNonPagesSplit())
                return;

            // Unlike AddMedia, this flag drives both the table's split columns and the chart
            // series.
            bool hasChartSplit = AnalyticsFile.HasSplit && (AnalyticsFile.SplitMethod != SplitMethod.SplitOnSources);

            //Table
            ReportTable searchEngines = new ReportTable("Search Engines");
            if (LoadSheetTable(searchEngines) == false)
            {
                // Fills the cached fields on the first call only; later calls reuse the same
                // tables.
                DownloadSearchEngines();
                ReportTable table = _mSearchEngines;
                ReportTable splitTable = _mSearchEnginesForSplit;

                // Collects the union of distinct sources from both results, so a source found only
                // in split data still gets a row.
                StringList sites = new StringList((from p in table.DataRows select p.Field<string>("ga:source")).Distinct());
                if (splitTable != null)
                {
                    (from p in splitTable.DataRows select p.Field<string>("ga:source")).Distinct().ToList().ForEach(dl => sites.AddUnique(dl));
                }

                // Counts and percentages are shown without decimals.
                searchEngines.DefaultDecimalCount = 0;
                searchEngines.DefaultColumnWidth = "60px";
                searchEngines.ColumnWidths["Source"] = "200px";
                searchEngines.AddRankingColumn();
                searchEngines.AddLabelsColumn("Source", "Search engine");
                searchEngines.AddDataColumn<double>("Visits%", VisitsPercentLabel);
                searchEngines.ColumnDecimalCounts["Visits%"] = 0;
                if (hasChartSplit)
                {
                    searchEngines.AddDataColumn<double>("Split%", SplitPercentLabel);
                }
                searchEngines.AddDataColumn<int>("Visits", VisitsLabel);
                if (hasChartSplit)
                {
                    searchEngines.AddDataColumn<int>("Split", SplitLabel);
                }

                if (hasChartSplit)
                {
                    SetStandardSplitHeaders(searchEngines);
                }

                foreach (string site in sites)
                {
                    DataRow row = searchEngines.Rows.Add();
                    // The label goes through Value.GetStringValue with SharedStrings.NotSet as the
                    // fallback, while the sums match on the raw site value.
                    row["Source"] = Value.GetStringValue(site, SharedStrings.NotSet);
                    row["Visits"] = table.DataRows.Where(p => p.Field<string>("ga:source") == site).Sum(p => p.Field<int>("ga:visits"));
                    if (hasChartSplit)
                    {
                        row["Split"] = splitTable.DataRows.Where(p => p.Field<string>("ga:source") == site).Sum(p => p.Field<int>("ga:visits"));
                    }
                }

                searchEngines.Sort("Visits DESC, Source");

                // complete ...
                searchEngines.SetRankingColumn();
                // The Visits% and Split% values are computed from the count columns, which must
                // already be filled and sorted.
                searchEngines.SetPercentColumn(searchEngines.Columns["Visits"], "Visits%");
                if (hasChartSplit)
                {
                    searchEngines.SetPercentColumn(searchEngines.Columns["Split"], "Split%");
                }
                // Row cap works as in AddMedia: the smaller of the row count and
                // NumberOfObservations.
                searchEngines.MaxOutputCount = Math.Min(searchEngines.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
                searchEngines.TotalRowLabelColumn = "Source";
                searchEngines.AddGrandTotalRow();
                if (hasChartSplit && AnalyticsFile.ApplyStatistics)
                {
                    AddChiSquareColumnTo(searchEngines, "Visits", "Split");
                }
            }

            if (UnsupportedReportSheetTable)
                return;

            StringList series = new StringList();
            series.Add("Visits%");
            if (hasChartSplit)
            {
                series.Add("Split%");
            }

            //chart
            CustomChart chart = new CustomChart();
            chart.MaxDataCount = searchEngines.MaxOutputCount;
            chart.DataAxisTitle = "Visits (in %)";
            chart.DataAxisMinimum = 0;
            chart.DataAxisMaximum = 100;
            // Only the pie type switches to source names here; there is no row-count rule, unlike
            // AddMedia.
            chart.Type = AnalyticsFile.SearchEnginesComputedChartType;
            if (chart.Type == CustomChart.ChartType.Pie)
            {
                chart.LabelsColumn = "Source";
            }
            else
            {
                chart.LabelsColumn = "Ranking";
            }
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.SerieTitles = searchEngines.DataSerieTitles;		//header labeling is taken from this collection
            chart.Series = series;										//defines a column's where data comes from
            chart.DataTable = searchEngines;								//the source of the data to visualize
            AddChart(chart, hasChartSplit ? ChartSuffix.Split : ChartSuffix.None);

            AddSlideTable(searchEngines);
        }

        private void DownloadSearchEngines()
        {
            // Cache guard: once _mSearchEngines is set, no further download happens for this
            // composer.
            if (_mSearchEngines != null)
                return;

            // Requests visits per source, filtered to the organic medium and limited to
            // NumberOfObservations rows ordered by visits.
            var q = "dimensions=ga:source&metrics=ga:visits";
            var query = new QueryBuilder(q);
            query.SetMediumFilter(new QueryMedium("organic"));
            query.SetMaxNumberOfObservations("ga:visits", AnalyticsFile.NumberOfObservations);

            ReportTable table, splitTable;
            DownloadTablesForMediaSections(query.ToString(), out table, out splitTable, "Organic Sources");

            // Both results are stored together, even when splitTable is null, so readers must
            // handle a null split table.
            _mSearchEngines = table;
            _mSearchEnginesForSplit = splitTable;
        }

        // Section 5.xx Visits over Time / Visit Categories

        private void AddTypesOfVisitsPerPage()
        {
            // When the section is excluded, no slide is opened.
            if (!AnalyticsFile.IncludeSectionTypesOfVisitsPerPage)
                return;

            OpenSectionSlide("5.2 Selected page(s) and Visit types");
            // When no pages or categories pass the check, the section ends after its slide is
            // opened.
            if (!CheckSelectedPagesOrCategories())
                return;

            // the rest of this section can be performed on a per page basis
            int sub = 1;		// subsection count
            // Counts the pages already output; every page after the first continues the slide
            // instead of starting fresh.
            int count = 0;		// section count

            // for each selected page/category we output a portion of the section
            const string metric = "ga:pageviews";
            bool statistics = AnalyticsFile.ApplyStatistics;
            // Data is downloaded only when there is no report sheet; otherwise tables stays null
            // and the counts must come from the sheet tables.
            bool downloadData = AnalyticsFile.ReportSheet == null;
            foreach (QueryPath qp in AnalyticsFile.PagesAndCategories)
            {
                // Resets both flags for each page so one page's description state does not carry
                // into the next.
                HasSectionDescription = false;
                HasSectionExplanation = false;

                // Post-increment keeps s at the current number while advancing sub for the next
                // page.
                int s = sub++;
                const string kSectionTemplateNumbers = "5.2.{0}";
                string section = kSectionTemplateNumbers.Fmt(s);

                // Time intervals
                List<string> times = _mTimeRangeIntervals;

                string title = qp.Path;
                ReportTableSet tables = null;

                if (downloadData)
                {
                    tables = DownloadTimesOfVisitsDataForPath(qp, new[] { metric });
                }

                // The title always comes from DownloadTitle, whether or not data was downloaded,
                // overwriting the path set above.
                title = DownloadTitle(qp);

                if (count > 0)
                    Writer.ContinueSlide();
                AddSection3("{0} {1}".Fmt(section, qp.ToLinkString(title)));
                Writer.SetSubTitle();
                count++;

                // Collects series moved to the secondary chart axis; they are subtracted from the
                // primary series later.
                StringList trendSeries = new StringList();

                //Visit types over time
                ReportTable countsTable = new ReportTable("Pageviews over time - {0}".Fmt(qp.ToString()));
                if (LoadSheetTable(countsTable) == false)
                {
                    countsTable.DefaultColumnWidth = VisitTypesColumnWidth;
                    countsTable.AddIndexColumn();
                    countsTable.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

                    // Adds one count column per visit type, each with its own header from ToCount
                    // and its own width.
                    foreach (string type in VisitTypes)
                    {
                        countsTable.AddDataColumn<int>(type, ToCount(type), GetVisitTypesWidth(type));
                    }

                    foreach (string time in times)
                    {
                        DataRow row = countsTable.Rows.Add();
                        row["Time"] = time;
                        foreach (string type in VisitTypes)
                        {
                            // Sums the pageviews of rows in this visit type's result whose time
                            // matches the interval row.
                            row[type] = GetRows(tables[type]).Where(p => MatchesTime(p, time)).Sum(p => p.Get<int>(metric));
                        }
                    }
                    // The grand total column supplies the denominators for the percentage table
                    // and the "Total" column used for normalisation.
                    countsTable.AddGrandTotalColumn();
                    countsTable.AddGrandTotalRow();
                }
                // Runs for both loaded and freshly built tables, so the chart labels are prepared
                // either way.
                PrepareChartLabels(countsTable);

                //Visit types trend
                ReportTable trendsTable = new ReportTable("Pageviews over time (%) - {0}".Fmt(qp.ToString()));
                if (LoadSheetTable(trendsTable) == false)
                {
                    trendsTable.DefaultColumnWidth = VisitTypesColumnWidth;
                    trendsTable.AddIndexColumn();
                    trendsTable.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");

                    foreach (string type in VisitTypes)
                    {
                        trendsTable.AddDataColumn<double>(type, ToPercent(type), GetVisitTypesWidth(type));
                        trendsTable.DataSerieTitles[type] = type;
                        trendsTable.ColumnDecimalCounts[type] = 0;
                        // Percent columns total by averaging rather than by summing.
                        trendsTable.ColumnTotalFunctions[type] = TotalFunction.Average;
                    }

                    // Each percentage row is derived from the matching counts row, so both tables
                    // keep the same time order.
                    foreach (DataRow time in countsTable.ProperDataRows)
                    {
                        DataRow row = trendsTable.Rows.Add();
                        row["Time"] = time["Time"];

                        foreach (DataColumn tableColumn in countsTable.DataColumns)
                        {
                            // Round is applied to the fraction before it is scaled to percent. For
                            // example, 30 of a 120 total gives 0.25, shown as 25; a zero total
                            // gives 0 for every type.
                            double x = time.Get<double>(tableColumn);
                            double tot = time.Get<double>(countsTable.GrandTotalColumn);
                            double val = 0.0;
                            if (tot > 0)
                            {
                                val = Round(x / tot);
                            }
                            row[tableColumn.ColumnName] = val * 100.0;  //percent
                        }
                    }
                    trendsTable.AddGrandTotalPercentColumn();

                    //add stat data?
                    if (statistics)
                    {
                        // The normalised total uses one decimal and is plotted on the secondary
                        // axis rather than as a percentage.
                        trendsTable.AddDataColumn<double>("NormTotal", "Total(n)", "70px");
                        trendsTable.ColumnDecimalCounts["NormTotal"] = 1;
                        trendsTable.SetNormalizedColumn(countsTable, "Total", "NormTotal");
                        trendSeries.Add("NormTotal");
                    }
                    // Added after all data columns so the average row covers the NormTotal column
                    // too.
                    trendsTable.AddAverageRow();
                }
                PrepareChartLabels(trendsTable);

                if (!UnsupportedReportSheetTable)
                {
                    // The primary axis plots every trend series except those reserved for the
                    // secondary axis.
                    StringList series = new StringList(trendsTable.DataSeries).Subtract(trendSeries);

                    //chart for data
                    CustomChart chart = new CustomChart();
                    chart.DataAxisTitle = "Pageviews (in %)";
                    chart.DataAxisMinimum = 0;
                    chart.DataAxisMaximum = 100;
                    chart.Width = ChartWidth;
                    chart.Height = ChartHeight;
                    chart.Type = CustomChart.ChartType.Standard;
                    chart.Series = series;
                    chart.SerieTitles = trendsTable.DataSerieTitles;
                    chart.LabelsColumn = trendsTable.LabelsColumn;
                    // Every time interval is plotted; there is no NumberOfObservations cap here.
                    chart.MaxDataCount = trendsTable.ProperDataRows.Count();
                    // trendSeries is filled only when the table was built with statistics; a table
                    // loaded from the sheet gets no secondary axis.
                    if (trendSeries.Count > 0)
                    {
                        if (statistics)
                        {
                            chart.Series2 = trendSeries;
                            double maximum = trendsTable.MaxProperDouble(trendSeries);
                            // The secondary axis tops out at 2 or at the maximum plus 1. For
                            // example, a maximum of 1.5 gives 2, and 3.4 gives 4.4.
                            chart.DataAxis2Maximum = (maximum <= 2) ? 2 : maximum + 1;      //hack
                            chart.DataAxis2Minimum = 0;
                            chart.DataAxis2Title = "Normalized Total";
                            MarkStatisticsValue(metric, chart, "NormTotal");
                        }
                    }
                    chart.DataTable = trendsTable;
                    AddChart(chart);

                    // The percentage table is output before the counts table.
                    AddIntermediateTable(4, trendsTable);           //either 4 or ... give or take
                    AddIntermediateTable(4, countsTable);           //either 4 or ... give or take

                    // query for a T-test on the numbers ...
                    if (statistics)
                    {
                        // Gives one t-test row per visit-type column from that type's rows, plus a
                        // Total row computed over all tables, then finalises the table.
                        ReportTable ttest = CreateTTestTable(countsTable);
                        if (LoadSheetTable(ttest) == false)
                        {
                            foreach (DataColumn tableColumn in countsTable.DataColumns)
                            {
                                string type = tableColumn.ColumnName;
                                string key = type;

                                AddTTest(GetRows(tables[type]), metric, ttest, type, key);
                            }
                            AddTTest(GetRows(tables), metric, ttest, "Total", ToTTest("Total"));
                            FinalizeTTest(ttest);
                        }
                        AddSlideTable(ttest);
                    }

                    //matrix of statistical significance of data ...
                    if (statistics)
                    {
                        // Builds the significance matrix over the visit-type count series of the
                        // counts table.
                        StringList columns = new StringList(countsTable.DataSeries);
                        ReportTable correlation = CreateCorrelationTable(null, countsTable, columns);
                        AddSlideTable(correlation);
                    }
                    // Runs once per page, after that page's charts and tables.
                    OutputEstimatedData(tables);
                }
            }
        }
    }
}
