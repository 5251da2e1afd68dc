/*
 * Builds report slides for referring sites, page depth distributions and most viewed pages, and
 * hands the region and media sections to overloads taking a section number. Downloaded tables are
 * kept in fields, so a later call reuses them instead of querying again. Referring-site rows from
 * the main and split data sets are merged into one ranked table with percentages, a grand total, a
 * chart and a slide table. Page depth sections download one table per timer or per source and pass
 * them all to AddPageDepths, which merges them into one table with a row per depth. Top pages
 * fetch a per-page table and a totals table for AddStandardPageviews.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using System.Data;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// Compose a presentation with the report
    /// </summary>
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile> 
    {
        /// <summary>
        /// Downloaded tables cached across the section methods: each ...ForSplit field holds the
        /// split data set's counterpart, and in the top pages download each ...All field holds a
        /// query with no dimension, which gives totals.
        /// </summary>
        private ReportTable _mTimeOnSiteVisitTypes;
        private ReportTable _mTimeOnSiteGeos;
        private ReportTable _mSiteProfileSourcesAndGeo;
        private ReportTable _mTimeOnSiteSources;
        private ReportTable _mOutliers;
        private DateTime _mTopOutlier;
        private ReportTable _mVisitors;
        private ReportTable _mVisitorsSplit;
        private ReportTable _mReferringSites;
        private ReportTable _mReferringSitesForSplit;
        private ReportTable _mSearchEngines;
        private ReportTable _mSearchEnginesForSplit;
        private ReportTable _mSearchWords;
        private ReportTable _mSearchWordsForSplit;
        private ReportTable _mPageViewsAndTime;
        private ReportTable _mPageDepths;
        private ReportTable _mPageDepthsForSplit;
        private ReportTable _mLandingPages;
        private ReportTable _mLandingPagesForSplit;
        private ReportTable _mLandingPagesAll;
        private ReportTable _mLandingPagesForSplitAll;
        private ReportTable _mTopPages;
        private ReportTable _mTopPagesForSplit;
        private ReportTable _mTopPagesAll;
        private ReportTable _mTopPagesForSplitAll;
        private ReportTable _mExitPages;
        private ReportTable _mExitPagesForSplit;
        private ReportTable _mExitPagesAll;
        private ReportTable _mExitPagesForSplitAll;
        private ReportTable _mBouncerPages;
        private ReportTable _mBouncerPagesForSplit;
        private ReportTable _mBouncerPagesAll;
        private ReportTable _mBouncerPagesForSplitAll;
        private ReportTable _mTimeOnPages;
        private ReportTable _mTimeOnPagesForSplit;
        private ReportTable _mPageViewsSources;

        #region Time on site

        /// <summary>
        /// The section slide is opened before the split check, so the section title still appears
        /// when the check makes the method return early.
        /// </summary>
        private void AddReferringSites()
        {
            if (!AnalyticsFile.IncludeSectionReferringSites) return;

            OpenSectionSlide("2.3 Referring sites");

            if (!CheckNonPagesSplit()) return;

            // The split columns are built only when the split is not on sources; with
            // SplitOnSources the table has just the Visits columns.
            bool isSplit = AnalyticsFile.HasSplit && (AnalyticsFile.SplitMethod != SplitMethod.SplitOnSources);

            ReportTable dt = new ReportTable("Referring Sites");
            // When the table loads from the report sheet, none of the download and building below
            // runs and the loaded table goes straight to the chart and slide table.
            if (!LoadSheetTable(dt))
            {
                DownloadReferringData();
                ReportTable dt2 = _mReferringSites;
                ReportTable dt2Split = _mReferringSitesForSplit;

                string dim = "ga:source";
                // Sites from the split table are added with AddUnique, so a site found only in the
                // split data still gets a row, and its Visits sum over no matching rows gives 0.
                StringList sites = new StringList((from p in dt2.DataRows select p.Field<string>(dim)).Distinct());
                if (dt2Split != null)
                {
                    List<string> sites2 = (from p in dt2Split.DataRows select p.Field<string>(dim)).Distinct().ToList();
                    sites2.ForEach(dl => sites.AddUnique(dl));
                }

                dt.DefaultDecimalCount = 0;
                dt.DefaultColumnWidth = "60px";
                dt.ColumnWidths["Referral"] = "200px";
                dt.ColumnFormats["Referral"] = ValueFormat.General;
                dt.AddRankingColumn();
                dt.AddLabelsColumn("Referral", "Referring site");
                dt.AddDataColumn<double>("Visits%", VisitsPercentLabel);
                dt.ColumnDecimalCounts["Visits%"] = 0;
                if (isSplit) dt.AddDataColumn<double>("Split%", SplitPercentLabel);
                dt.AddDataColumn<int>("Visits", VisitsLabel);
                if (isSplit) dt.AddDataColumn<int>("Split", SplitLabel);

                if (isSplit) SetStandardSplitHeaders(dt);

                foreach (string site in sites)
                {
                    DataRow dr;
                    dr = dt.Rows.Add();
                    dr["Referral"] = Value.GetStringValue(site, SharedStrings.NotSet);
                    // Visits add up every row whose source matches, so two rows for one site with
                    // 10 and 5 visits give 15.
                    dr["Visits"] = dt2.DataRows.Where(p => p.Field<string>(dim) == site).Sum(p => p.Field<int>("ga:visits"));
                    if (isSplit)
                    {
                        dr["Split"] = dt2Split.DataRows.Where(p => p.Field<string>(dim) == site).Sum(p => p.Field<int>("ga:visits"));
                    }
                }
                // Sorting comes before ranking and percentages, so ranks follow visits in
                // descending order and ties are ordered by site name.
                dt.Sort("Visits DESC, Referral");
                dt.SetRankingColumn();
                dt.SetPercentColumn("Visits", "Visits%");
                if (isSplit) dt.SetPercentColumn("Split", "Split%");
                dt.TotalRowLabelColumn = "Referral";
                dt.AddGrandTotalRow();
                // Output is limited to the smaller of the data row count and the configured
                // observations, e.g. 30 sites with 20 observations shows 20.
                dt.MaxOutputCount = Math.Min(dt.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
                if (isSplit && AnalyticsFile.ApplyStatistics) AddChiSquareColumnTo(dt, "Visits", "Split");
            }

            if (UnsupportedReportSheetTable) return;

            StringList dataSeries = new StringList();
            dataSeries.Add("Visits%");
            if (isSplit) dataSeries.Add("Split%");

            CustomChart chart = new CustomChart();
            chart.MaxDataCount = dt.MaxOutputCount;
            chart.DataAxisTitle = "Visits (in %)";
            chart.DataAxisMinimum = 0;
            chart.DataAxisMaximum = 100;
            chart.Type = AnalyticsFile.ReferringSitesComputedChartType;
            // Bar charts label each bar with the site name, while other chart types use the rank
            // number, which the table beside the chart matches to a site.
            if (chart.Type == CustomChart.ChartType.BarChart)
            {
                chart.LabelsColumn = "Referral";
            }
            else
            {
                chart.LabelsColumn = "Ranking";
            }
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.SerieTitles = dt.DataSerieTitles;
            chart.Series = dataSeries;
            chart.DataTable = dt;
            // Split charts get the NoStats suffix and unsplit charts get Both.
            AddChart(chart, isSplit ? ReportComposerBase<TeldedorWebAnalyticsFile>.ChartSuffix.NoStats : ReportComposerBase<TeldedorWebAnalyticsFile>.ChartSuffix.Both);

            AddSlideTable(dt);
        }

        /// <summary>
        /// Guarded by the cached field, so the query runs at most once until _mReferringSites is
        /// cleared; the results are filtered to the referral medium and capped by visits at the
        /// configured number of observations.
        /// </summary>
        private void DownloadReferringData()
        {
            if( _mReferringSites != null ) return;

            string q = "dimensions=ga:source&metrics=ga:visits";
            QueryBuilder qb = new QueryBuilder(q);
            qb.SetMediumFilter(new QueryMedium("referral"));
            qb.SetMaxNumberOfObservations("ga:visits", AnalyticsFile.NumberOfObservations);

            DownloadTablesForMediaSections(qb.ToString(), out _mReferringSites, out _mReferringSitesForSplit, "Referral Sources");
        }

        private void AddRegions()
        {
            AddRegions("3.4");
        }

        #endregion

        #region PageViews

        private void AddPageDepthsPerTimer()
        {
            // Each timer adds a pair of columns: a visit count named after the timer and a
            // percentage named after the timer plus "%".
            ReportTable dt2 = new ReportTable("Number of pages viewed per Timer");
            dt2.DefaultColumnWidth = "100px";
            dt2.DefaultDecimalCount = 0;

            dt2.AddLabelsColumn<int>("Depth", "Depth", "50px");
            ReportTableSet dtset = new ReportTableSet();

            StringList dataSeries = new StringList();
            StringList dataSeriesZipf = new StringList();

            foreach( QueryBuilder qb in GetTimers(Timers.WithFirstTimers) )
            {
                qb.SetSingleDimension("ga:pageDepth");
                qb.SetMetrics("ga:visits");
                qb.SetSort(SortOrder.Ascending, "ga:pageDepth");
                string dname = qb.Name + "%";
                string dtitle = "%";
                // AddPageDepths writes into columns named after each downloaded table's TableName,
                // so these column names have to match the names the tables are given in the
                // download.
                dt2.AddDataColumn<int>(qb.Name);
                dt2.AddDataColumn<double>(dname, dtitle, "30px");
                dt2.DataSerieTitles[dname] = qb.Name;
                // The count columns feed the Zipf analysis, and the percentage columns feed the
                // chart.
                dataSeriesZipf.Add(qb.Name);
                dataSeries.Add(dname);
                string stable = "Page depths - {0}".Fmt(qb.Name);
                ReportTable dt = DownloadTable( qb.ToString(), qb.Name, stable, qb.Name);
                dtset.Add(dt);
            }
            AddPageDepths(dt2, dtset, dataSeries, dataSeriesZipf);
        }

        private void AddPageDepths(ReportTable dt2, ReportTableSet set, IEnumerable<string> dataSeries, IEnumerable<string> dataSeriesZipf)
        {
            // Depths are gathered from every table, deduplicated and sorted in ascending order, so
            // each table gets a value for every depth that any table reports, with 0 where it has
            // none.
            var depths = (set.AllDataRows.Select(p => p.Field<int>("ga:pageDepth")).Distinct().OrderBy(p2 => p2));
            // A depth of 0 is only logged; both loops below skip it, so it neither gets a row nor
            // counts toward the totals.
            if (depths.Count() > 0 && depths.First() == 0) ExecContext.LogWarningLine("Warning: AddPageDepths: Data feed contains data with ga:pageDepth=0 !");
            foreach (ReportTable dt in set.Tables)
            {
                string sVisits = dt.TableName;
                string sPerc = dt.TableName + "%";
                int total = 0;

                // First pass: the total visits of this table, used as the denominator for its
                // percentages.
                foreach (int ip in depths)
                {
                    if (ip != 0)
                    {
                        int visits = dt.DataRows.Where(p => p.Field<int>("ga:pageDepth") == ip).Sum(p => p.Field<int>("ga:visits"));
                        total += visits;
                    }
                }

                // Second pass: visits 30, 50 and 20 give a total of 100 and percentages 30, 50 and
                // 20; a total of 0 leaves every percentage at 0.
                foreach (int ip in depths)
                {
                    if (ip != 0)
                    {
                        // The row is keyed by the depth's text, so every table's columns for one
                        // depth land in the same row.
                        DataRow dr = dt2.AcquireLabelRow(ip.ToString());

                        var visits = dt.DataRows.Where(p => p.Field<int>("ga:pageDepth") == ip).Sum(p => p.Field<int>("ga:visits"));
                        dr[sVisits] = visits;
                        double perc = 0;
                        if (total > 0) perc = (double)visits / (double)total;
                        perc = Round(perc * 100);
                        dr[sPerc] = perc;
                    }
                }
            }
            dt2.AddGrandTotalRow();
            dt2.MaxOutputCount = Math.Min(dt2.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);

            // After the clear only the percentage columns are series, so the chart plots
            // percentages and not raw counts.
            dt2.DataSeries.Clear(); // because this has been extended by the size of the arrays
            dt2.DataSeries.AddRange(dataSeries);
            // The slide table and the Zipf analysis of the count columns need statistics on and no
            // split; otherwise the table goes in as an intermediate table.
            if (AnalyticsFile.ApplyStatistics && !AnalyticsFile.HasSplit)
            {
                AddSlideTable(dt2);
                AddZipf(dt2, dataSeriesZipf);
            }
            else
            {
                AddIntermediateTable(2, dt2);
            }

            {
                // Add visits chart
                CustomChart chart = new CustomChart();
                chart.MaxDataCount = dt2.MaxOutputCount;
                chart.Type = CustomChart.ChartType.ColumnChart;
                chart.LabelsColumn = "Depth";
                chart.LabelAxisTitle = "Number of pages viewed at visit";
                chart.DataAxisTitle = "Visits (in %)";
                chart.DataAxisMinimum = 0;
                chart.DataAxisMaximum = 100;
                chart.Width = ChartWidth;
                chart.Height = ChartHeight;
                chart.Series = dt2.DataSeries;
                chart.SerieTitles = dt2.DataSerieTitles;
                MarkStatisticsValue(chart, "Zipf");
                chart.DataTable = dt2;
                AddChart(chart);
            }
        }

        /// <summary>
        /// Same layout as the per-timer version, with one column pair per query medium; the
        /// medium's UI name becomes the column and table name, and its Name is passed as the last
        /// download argument.
        /// </summary>
        private void AddPageDepthsPerSource()
        {
            ReportTable dt2 = new ReportTable("Number of pages viewed per Source");
            dt2.DefaultColumnWidth = "80px";
            dt2.DefaultDecimalCount = 0;

            dt2.AddLabelsColumn<int>("Depth", "Depth", "50px");
            ReportTableSet dtset = new ReportTableSet();

            StringList dataSeries = new StringList();
            StringList dataSeriesZipf = new StringList();

            foreach (QueryMedium med in AnalyticsFile.QueryMediaWithROS)
            {
                string shortName = med.UIName;
                // Each medium starts from a fresh query filtered to that medium, with page depth
                // as the only dimension and visits as the metric.
                QueryBuilder qb = GetQuery("");
                qb.SetMediumFilter(med);
                qb.SetSingleDimension("ga:pageDepth");
                qb.SetMetrics("ga:visits");
                qb.SetSort(SortOrder.Ascending, "ga:pageDepth");
                string dname = shortName + "%";
                string dtitle = "%";
                dt2.AddDataColumn<int>(shortName, shortName);
                dt2.AddDataColumn<double>(dname, dtitle, "30px");
                dt2.DataSerieTitles[dname] = shortName;
                dataSeriesZipf.Add(shortName);
                dataSeries.Add(dname);
                string stable = "Page depths - Source - {0}".Fmt(shortName);
                ReportTable dt = DownloadTable(qb.ToString(), shortName, stable, med.Name);
                dtset.Add(dt);
            }
            AddPageDepths(dt2, dtset, dataSeries, dataSeriesZipf);
        }

        /// <summary>
        /// Set by AddTopPages from AddStandardPageviews; it stays null when the section is
        /// excluded, a check fails or the download returns no data.
        /// </summary>
        public ReportTable TablePagesViewed { get; private set; }

        private void AddTopPages()
        {
            if(!AnalyticsFile.IncludeSectionTopPages) return;

            string title = "4.5 Pages viewed";
            OpenSectionSlide(title);

            // The ROP category info is added only after this check passes.
            if (!CheckROPCategoriesOnly()) return;

            AddROPInfoCategoriesOnly();


            // With a report sheet nothing is downloaded and the cached fields are passed on as
            // they are.
            bool downloadData = (AnalyticsFile.ReportSheet == null);
            if (downloadData && !DownloadTopPagesData())
            {
                return;
            }

            TablePagesViewed = AddStandardPageviews("Most viewed pages", _mTopPages, _mTopPagesForSplit, _mTopPagesAll, _mTopPagesForSplitAll, "ga:pagePath");
        }

        /// <summary>
        /// The first query lists pages by path and title with pageviews and time on page, capped by
        /// pageviews and filtered by minimum pageviews. The second has no dimension and the same
        /// minimum filter, so its totals cover the same filtered pages. Success depends only on the
        /// main table.
        /// </summary>
        private bool DownloadTopPagesData()
        {
            string q = "dimensions=ga:pagePath,ga:pageTitle&metrics=ga:pageviews,ga:timeOnPage";
            QueryBuilder qb = new QueryBuilder(q);
            qb.SetMaxNumberOfObservations("ga:pageviews", AnalyticsFile.NumberOfObservations);
            qb.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            string title = "Most viewed pages";
            DownloadTables(qb.ToString(), out _mTopPages, out _mTopPagesForSplit, title);
            QueryBuilder qbTotal = new QueryBuilder("");
            qbTotal.SetMetrics("ga:pageviews", "ga:timeOnPage");
            qbTotal.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);
            DownloadTables(qbTotal.ToString(), out _mTopPagesAll, out _mTopPagesForSplitAll, "Most viewed pages - Totals");

            return _mTopPages != null;
        }

        #endregion

        #region Sources

        /// <summary>
        /// The section is skipped unless sources are included; the work is done by the overload
        /// that takes the section number "2.2".
        /// </summary>
        private void AddMedia()
        {
            if(!AnalyticsFile.IncludeSectionSources) return;

            AddMedia("2.2");
        }

        #endregion
    }
}
