/*
 * Builds three report sections: time on page per path, the number of new pages per period, and the
 * Section 7 site-profile tables with chi-square checks. Each section first tries LoadSheetTable on
 * a table; when no sheet supplies it, the code downloads rows through QueryBuilder and fills the
 * table itself. Time-on-page data reuses the top-pages download held in shared fields. New-pages
 * data is built by chaining PageDifference objects, each compared with the one before it. The
 * Section 7 helpers build expected-value and chi-square tables from tables the caller supplies.
 * They put results on slides in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.IO;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary {
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile> {
        #region 4.7 Visits & Durations
        /// <summary>
        /// Adds the time-on-page slide with a chart and a table. The table comes from the report
        /// sheet when LoadSheetTable succeeds; otherwise it is rebuilt from the downloaded base
        /// table and the optional split table. The method stops early when the section is off, the
        /// category check fails, the download returns no base table, or the sheet table is
        /// unsupported.
        /// </summary>
        private void AddTimeOnPages() {
            if (!AnalyticsFile.IncludeSectionTimeOnPages) {
                return;
            }

            string s = "4.7 Time on pages";
            OpenSectionSlide(s);
            if (!CheckROPCategoriesOnly()) {
                return;
            }
            AddROPInfoCategoriesOnly();

            ReportTable dt2 = new ReportTable("Time on page/Pageview");
            if (!LoadSheetTable(dt2)) {
                // When both the sheet and the download fail, nothing is added after the section
                // slide and the category info.
                if (!DownloadTimeOnPagesData()) { // false => No ReportSheet + QueryBuilder failed
                    return;
                }

                ReportTable src = _mTimeOnPages;
                ReportTable srcsplit = _mTimeOnPagesForSplit;
                // Paths are the distinct union of base and split paths, so a path present in only
                // one of the two still gets a row; its missing side sums to zero.
                IEnumerable<string> paths = GetSourcePathsROPCategoryEnabled(src, srcsplit, "ga:pagePath");
                // The two fields are compared by reference, and they are the same object after
                // DownloadTimeOnPagesData copies the top-pages table. The cap is applied to paths
                // in source order, before the rows are sorted by time per view.
                if (_mTopPages == _mTimeOnPages) {
                    paths = paths.Take(AnalyticsFile.NumberOfObservations);
                }

                dt2.DefaultColumnWidth = "80px";
                dt2.DefaultDecimalCount = 0;
                dt2.AddRankingColumn();
                dt2.AddLabelsColumn("Path", "Path", "auto");
                dt2.ColumnFormats["Path"] = ValueFormat.String;
                dt2.AddLabelsColumn("Title", "Title", "auto");
                dt2.LabelsColumn = "Path";
                dt2.AddDataColumn<double>("TimeOnPagePerView", "Time/Pageview", "100px");
                dt2.ColumnDecimalCounts["TimeOnPagePerView"] = 1;
                dt2.ColumnTotalFunctions["TimeOnPagePerView"] = TotalFunction.Average;
                // Split columns exist only when a split table was downloaded; every later write to
                // a Split column is guarded by the same null check.
                if (srcsplit != null) {
                    dt2.AddDataColumn<double>("SplitTimeOnPagePerView", ToSplit("Time/Pageview"), "100px");
                    dt2.ColumnDecimalCounts["SplitTimeOnPagePerView"] = 1;
                    dt2.ColumnTotalFunctions["SplitTimeOnPagePerView"] = TotalFunction.Average;
                }
                dt2.AddDataColumn<double>("TimeOnPage", "Time");
                dt2.AddDataColumn<int>("Views", ToCount("Pageviews"));
                // With a split present, the base columns are relabelled with the base name so the
                // two sides can be told apart.
                if (srcsplit != null) {
                    dt2.ColumnHeaders["Views"] = ToCount(AnalyticsFile.UIBaseName);
                    dt2.ColumnHeaders["TimeOnPage"] = "Time {0}".Fmt(AnalyticsFile.UIBaseName.Paren());

                    dt2.AddDataColumn<int>("SplitTimeOnPage", ToSplit("Time"));
                    dt2.AddDataColumn<int>("SplitViews", "Split");
                }

                foreach (string path in paths) {
                    DataRow dr = dt2.Rows.Add();
                    dr["Path"] = Value.GetStringValue(path, SharedStrings.NotSet);
                    // A path can match several source rows, so views and time are summed over all
                    // matches. For example, rows with 10 and 30 views and 400 and 800 seconds give
                    // 40 views, 1200 seconds and 30 seconds per view.
                    IEnumerable<DataRow> srcdrs = SelectPagePathsROPCategoryEnabled(src, path, "ga:pagePath");
                    int v = srcdrs.Sum((p) => p.Field<int>("ga:pageviews"));
                    double d = srcdrs.Sum((p) => p.Field<double>("ga:timeOnPage"));
                    dr["Views"] = v;
                    dr["TimeOnPage"] = d;
                    // SafeDivide is used because a path present only in the split table has zero
                    // base views.
                    dr["TimeOnPagePerView"] = dr.SafeDivide("TimeOnPage", "Views");
                    if (srcsplit != null) {
                        IEnumerable<DataRow> psrcdrs = SelectPagePathsROPCategoryEnabled(srcsplit, path, "ga:pagePath");
                        int pv = psrcdrs.Sum((p) => p.Field<int>("ga:pageviews"));
                        double pd = psrcdrs.Sum((p) => p.Field<double>("ga:timeOnPage"));
                        dr["SplitViews"] = pv;
                        dr["SplitTimeOnPage"] = pd;
                        dr["SplitTimeOnPagePerView"] = dr.SafeDivide("SplitTimeOnPage", "SplitViews");
                    }
                }

                // Path is the tie-breaker, so paths with equal time per view keep a stable order.
                // The ranking is set only after the sort so rank 1 is the longest time per view.
                dt2.Sort("TimeOnPagePerView DESC, Path");
                dt2.SetRankingColumn();

                dt2.TotalRowLabelColumn = "Path";
                dt2.AddGrandAverageAndTotalRow();

                //Just be double sure here
                dt2.MaxOutputCount = Math.Min(dt2.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
                // Titles are looked up only for the rows that can be shown, and only when the base
                // table has a page-title column. The first matching source row supplies the title.
                for (int i = 0; i < Math.Min(dt2.Rows.Count, AnalyticsFile.NumberOfObservations); ++i) {
                    DataRow dr = dt2.Rows[i];
                    string path = dr.Field<string>("Path");
                    var drs = SelectPagePathsROPCategoryEnabled(src, path, "ga:pagePath");
                    if (src.Columns.Contains("ga:pageTitle")) {
                        dr["Title"] = drs.Select((p) => p["ga:pageTitle"]).FirstOrDefault();
                    }
                }

                if (AnalyticsFile.HasSplit && AnalyticsFile.ApplyStatistics) {
                    AddChiSquareColumnTo(dt2, "Views", "SplitViews", "Chi Views");
                }
                if (AnalyticsFile.HasSplit && AnalyticsFile.ApplyStatistics) {
                    AddChiSquareColumnTo(dt2, "TimeOnPage", "SplitTimeOnPage", "Chi Time");
                }
            }

            // A sheet-loaded table may be one this section cannot chart; in that case no chart or
            // table is added.
            if (UnsupportedReportSheetTable) {
                return;
            }

            {
                StringList series = new StringList();
                series.Add("TimeOnPagePerView");
                // The split series is charted only when the table actually holds a split column,
                // which also covers tables loaded from a sheet.
                if (dt2.DataSeries.Contains("SplitTimeOnPagePerView")) {
                    series.Add("SplitTimeOnPagePerView");
                }

                CustomChart cc2 = new CustomChart();

                cc2.MaxDataCount = dt2.MaxOutputCount;
                cc2.EnableLegend = false;
                cc2.DataAxisStringFormat = "{0:N0}s";

                cc2.DataAxisTitle = "Time on page (in seconds)";

                cc2.DataAxisMinimum = 0;

                cc2.Type = AnalyticsFile.DefaultChartType;
                // Bar charts label each bar with its path. Other chart types use the ranking
                // number as the label.
                if (cc2.Type == CustomChart.ChartType.Bar) {
                    cc2.LabelsColumn = "Path";
                } else {
                    cc2.LabelsColumn = "Ranking";
                }

                cc2.Width = ChartWidth;
                cc2.Height = ChartHeight;
                cc2.Series = series;
                cc2.SerieTitles = dt2.DataSerieTitles;
                cc2.DataTable = dt2;
                AddChart(cc2, ChartSuffix.SplitInfo);

                AddSlideTable(dt2);
            }
        }
        /// <summary>
        /// Returns distinct values of the given column. With a split table, Union puts the split
        /// values first, then the base values not already seen, and drops duplicates.
        /// </summary>
        private IEnumerable<string> GetSourcePathsROPCategoryEnabled(ReportTable src, ReportTable srcsplit, string col) {
            IEnumerable<string> paths = src.DataRows.Select((p) => p.Field<string>(col)).Distinct();
            if (srcsplit != null) {
                paths = srcsplit.DataRows.Select((p) => p.Field<string>(col)).Distinct().Union(paths);
            }
            return paths;
        }
        /// <summary>
        /// Finds the rows for one path. A request on "ga:pagePath" is matched against the
        /// "ga:segPagePath" column instead, by raw string equality. The path "(All)" returns every
        /// data row unfiltered.
        /// </summary>
        private IEnumerable<DataRow> SelectPagePathsROPCategoryEnabled(ReportTable src, string path, string col) {
            string wrkcol = col;
            if (col == "ga:pagePath") {
                wrkcol = "ga:segPagePath";
            }

            if (path == "(All)") {
                return src.DataRows;
            }
            return src.DataRows.Where((p) => p[wrkcol].GetRawString().Equals(path));
        }
        #endregion 4.7 Visits & Durations
        /// <summary>
        /// Fills the time-on-page fields by downloading the top-pages data and sharing those same
        /// table objects. It returns true only when a base table exists; the split table may stay
        /// null.
        /// </summary>
        private bool DownloadTimeOnPagesData() {
            bool elapseDownloadTopPages = true;
            if (elapseDownloadTopPages) {
                DownloadTopPagesData();

                _mTimeOnPages = _mTopPages;
                _mTimeOnPagesForSplit = _mTopPagesForSplit;

                return _mTimeOnPages != null;
            }

            string s = "dimensions=ga:pagePath,ga:pageTitle&metrics=ga:pageviews,ga:timeOnPage";
            QueryBuilder qb = new QueryBuilder(s);

            ReportTable src, srcsplit;
            DownloadTables(qb.ToString(), out src, out srcsplit, "Time On Page");

            _mTimeOnPages = src;
            _mTimeOnPagesForSplit = srcsplit;

            return src != null;
        }
        /// <summary>
        /// Builds a table of expected values with a's columns. Each cell is column total × row
        /// total ÷ grand total, all read from a's footer and grand-total column. For example, a
        /// column total of 200, a row total of 50 and a grand total of 500 give 20. A zero column
        /// total gives 0.
        /// </summary>
        private ReportTable ComputedExpectedValues(ReportTable a, ReportTable b, TotalFunction rowTotalFunction) {
            ReportTable rt = new ReportTable("Expected: {0}".Fmt(a.TableName));
            rt.AddColumns(a);
            rt.DefaultDecimalCount = a.DefaultDecimalCount;
            rt.ColumnTotalRowFunctions[rt.GrandTotalColumn] = rowTotalFunction;

            // The grand total from a's footer is the shared denominator for every row, including
            // the rows appended from b.
            double sumTotalOfTotalCols = a.FooterRow.Get<double>(a.GrandTotalColumn);
            foreach (DataRow dr in a.ProperDataRows) {
                double sumOfTotalCols = dr.Get<double>(a.GrandTotalColumn);
                DataRow ndr = rt.Rows.Add();
                ndr[rt.LabelsColumn] = ((string)dr[a.LabelsColumn]).Trim();
                foreach (DataColumn dc in a.DataColumns) {
                    double total = a.FooterRow.Get<double>(dc);
                    double val = 0;
                    if (total != 0) val = total * sumOfTotalCols / sumTotalOfTotalCols;

                    ndr[dc.ColumnName] = val;
                }
            }

            // Rows from b are appended with b's own row totals but scaled by a's column totals and
            // a's grand total.
            if (b != null) {
                foreach (DataRow dr in b.ProperDataRows) {
                    double sumOfTotalCols = dr.Get<double>(b.GrandTotalColumn);
                    DataRow ndr = rt.Rows.Add();
                    ndr[rt.LabelsColumn] = ((string)dr[b.LabelsColumn]).Trim();
                    foreach (DataColumn dc in a.DataColumns) {
                        double total = a.FooterRow.Get<double>(dc);
                        double val = 0;
                        if (total != 0) val = total * sumOfTotalCols / sumTotalOfTotalCols;
                        ndr[dc.ColumnName] = val;
                    }
                }
            }

            // The grand-total column and footer are rebuilt after all rows exist, so they include
            // any rows appended from b.
            rt.SetGrandTotalColumn();
            rt.AddFooterRowsFrom(a);

            return rt;
        }
        protected void AddSection7NonSplitChiTest(ReportTable dt2, ReportTable data1, ReportTable data2) {
            AddSection7NonSplitChiTest(dt2, data1, data2, false, TotalFunction.Average);
        }
        /// <summary>
        /// Adds the chi-square slides that apply when there is no split, and only when statistics
        /// are enabled. In order it adds expected values, optionally expected percentages, an
        /// actual-versus-expected difference table, and a chi-square table for each data table.
        /// </summary>
        protected void AddSection7NonSplitChiTest(ReportTable dt2, ReportTable data1, ReportTable data2, bool includePercent, TotalFunction rowTotalFn) {
            if (AnalyticsFile.ApplyStatistics == false || AnalyticsFile.HasSplit) {
                return;
            }

            // Expected values draw on data1 and data2 together. data2's rows are scaled by data1's
            // totals.
            ReportTable computedExpectedValues = ComputedExpectedValues(data1, data2, rowTotalFn);
            computedExpectedValues.TableName = "Expected values";

            //Compute 'expected' in percentages
            ReportTable cevpercent = ComputedExpectedValues(dt2, null, rowTotalFn);
            cevpercent.TableName = "Expected values in percent";

            //Compute and attach difference (in percentages)
            ReportTable cevDiff = dt2.ComputeDifferenceTable(cevpercent);
            if (includePercent) {
                cevDiff.TableName = "Actual and expected values in percent";
            } else {
                cevDiff.TableName = "Actual and expected values";
            }
            cevDiff.DefaultColumnWidth = "70px";
            cevDiff.ColumnWidths[cevDiff.LabelsColumn] = "90px";
            cevDiff.ApplyDifferenceDataCellColors(GetColorFactory());

            AddSlideTable(computedExpectedValues);
            if (includePercent) {
                AddSlideTable(cevpercent);
            }
            AddSlideTable(cevDiff);

            //Col math: compute chi from real data
            ReportTable chi_pip_actual = ComputedExpectedValues(data1, null, rowTotalFn);
            ReportTable chi_pip_value = ComputeChiSquareValue(data1, chi_pip_actual);
            chi_pip_value.TableName = "Chi-square test: {0}".Fmt(data1.TableName);
            AddSlideTable(chi_pip_value);

            if (data2 != null) {
                ReportTable chi_pv_actual = ComputedExpectedValues(data2, null, rowTotalFn);
                ReportTable chi_pv_value = ComputeChiSquareValue(data2, chi_pv_actual);
                chi_pv_value.TableName = "Chi-square test: {0}".Fmt(data2.TableName);
                AddSlideTable(chi_pv_value);
            }
        }

        /// <summary>
        /// Compares data1 with splitdata1 row by row, matching rows by label and treating the split
        /// values as expected. Each cell is (actual − expected)² ÷ expected. For example, actual 30
        /// and expected 20 give 100 ÷ 20 = 5. A zero expected value gives 0.
        /// </summary>
        protected void AddSection7ChiSplitTables(ReportTable data1, ReportTable splitdata1) {
            string tableTitle = "Chi test: {0}".Fmt(data1.TableName);
            ReportTable rt2 = new ReportTable(tableTitle);
            rt2.AddColumns(data1);
            rt2.ColumnHeaders[rt2.GrandTotalColumn] = "Chi-square";

            double sumOfChi = 0;
            foreach (DataRow dr in data1.ProperDataRows) {
                DataRow dr2 = splitdata1.GetLabelRow(dr.Get<string>(data1.LabelsColumn));
                DataRow ndr = rt2.Rows.Add();
                ndr[rt2.LabelsColumn] = dr[data1.LabelsColumn];
                foreach (DataColumn dc in rt2.DataColumns) {
                    double actual = dr.Get<double>(dc.ColumnName);
                    double expected = dr2.Get<double>(dc.ColumnName);
                    double chi = 0;
                    if (expected != 0) chi = Math.Pow(actual - expected, 2) / expected;

                    ndr[dc] = chi;
                    // Every cell's value is added to one running sum across all rows and columns.
                    sumOfChi += chi;
                }
            }

            {
                // A final row holds only the summed chi-square value in the grand-total column,
                // which is styled as a statistics value.
                DataRow dr = rt2.Rows.Add();
                dr[rt2.GrandTotalColumn] = sumOfChi;
                MarkStatisticsValue(rt2.AcquireGrandTotalCellStyle());
                AddSlideTable(rt2);
            }
        }
        #region Zipf
        /// <summary>
        /// Builds a Zipf table from up to NumberOfObservations leading rows of src. Each row's
        /// Visits value is the sum of the given columns, and Visits% is its share of all those
        /// visits. MinDistance and ComputeZipf then fill the fit values from rt1. The resulting
        /// Zipf column is written back into src as percentages, and the Zipf table and a parameter
        /// table are queued in _m4_2_ZipTables.
        /// </summary>
        private void AddZipf(ReportTable src, IEnumerable<string> cols) {
            ReportTable rt1 = new ReportTable("Zipf test: {0}".Fmt(src.TableName));
            rt1.DefaultColumnWidth = "80px";
            rt1.DefaultDecimalCount = 6;

            rt1.ColumnDecimalCounts["Depth"] = 0;
            rt1.ColumnWidths["Depth"] = "50px";
            rt1.AddLabelsColumnFrom(src);
            rt1.ColumnWidths[rt1.LabelsColumn] = "50px";

            rt1.AddDataColumn<double>("Zipf", "Zipf");
            rt1.AddDataColumn<double>("Visits", "Visits");
            rt1.ColumnDecimalCounts["Visits"] = 0;
            rt1.AddDataColumn<double>("Visits%", VisitsPercentLabel);
            rt1.DataSerieTitles["Visits%"] = "Visits";

            rt1.AddDataColumn<double>("Distance", "Distance");

            rt1.MaxOutputCount = Math.Min(src.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
            foreach (DataRow dr in src.ProperDataRows.Take(rt1.MaxOutputCount.Value)) {
                DataRow ndr = rt1.Rows.Add();
                ndr[rt1.LabelsColumn] = dr[src.LabelsColumn];
                double values = 0;
                foreach (string col in cols) {
                    values += dr.Get<double>(col);
                }

                ndr["Visits"] = values;
            }

            // Shares are taken against the sum of the rows kept, not of all of src. For example,
            // 30 out of a kept total of 120 gives 0.25.
            double total = rt1.SumProperDouble("Visits");
            foreach (DataRow dr in rt1.ProperDataRows) {
                double v = dr.Get<double>("Visits");
                double visitprc = 0;
                if (total != 0) visitprc = v / total;
                dr["Visits%"] = visitprc;
            }

            {
                //Compute log fit
                double xvalue = 0;
                double yvalue = 0;
                // MinDistance returns the two fitted values through out parameters; they are
                // stored below as "my" and "lambda".
                MinDistance(out xvalue, out yvalue, rt1);

                ComputeZipf(xvalue, yvalue, rt1);

                {
                    _m4_2_ZipTables.Add(rt1);

                    //Add param table after and aferwards copy log to origial 'src'
                    ReportTable rt2 = new ReportTable("Zipf parameters: {0}".Fmt(src.TableName));
                    rt2.DefaultDecimalCount = 1;
                    rt2.DefaultColumnWidth = "80px";
                    rt2.AddDataColumn<double>("my", "my");
                    rt2.AddDataColumn<double>("lambda", "lambda");
                    {
                        DataRow dr = rt2.Rows.Add();
                        dr["my"] = xvalue;
                        dr["lambda"] = yvalue;
                    }

                    {
                        src.AddDataColumn<double>("Zipf", "Zipf", "60px");
                        src.ColumnDecimalCounts["Zipf"] = 0;
                        // Values are copied back by position, so row n of the Zipf table goes to
                        // row n of src. Only as many src rows are touched as the Zipf table holds.
                        int useindex = 0;
                        foreach (DataRow dr in rt1.DataRows) {
                            DataRow dr2 = src.Rows[useindex++];
                            dr2["Zipf"] = dr.Get<double>("Zipf") * 100;
                        }
                    }

                    _m4_2_ZipTables.Add(rt2);
                }
            }
        }
        #endregion Zipf

        /// <summary>
        /// Adds the new-pages-over-time slide. When no report sheet exists, one PageDifference is
        /// downloaded per period, and each is compared with the previous period. The first period
        /// is compared with a baseline one granularity step earlier. The chart uses a normalized
        /// copy of the table, and the raw counts follow as an intermediate table.
        /// </summary>
        private void AddNewPagesOverTime() {
            if (!AnalyticsFile.IncludeSectionNewPagesOverTime) {
                return;
            }

            string s = "4.8 New pages over time";

            OpenSectionSlide(s);

            List<PageDifference> pageDiffs = new List<PageDifference>();
            PageDifference lastDiff = null;

            // Per-period data is downloaded only when there is no report sheet; otherwise
            // pageDiffs stays empty and the table must come from the sheet.
            bool downloaded = AnalyticsFile.ReportSheet == null;
            if (downloaded) {
                DateTime testDate = AnalyticsFile.GetFirstDayOfLongTime(_mTimeRangeIntervals.First());
                DateTime sub = AnalyticsFile.SubtractGranularity(testDate);

                // This baseline period is only a reference for the first interval and gets no row
                // of its own.
                lastDiff = LoadPageDiff(sub);

                foreach (string period in _mTimeRangeIntervals) {
                    DateTime dt = AnalyticsFile.GetFirstDayOfLongTime(period);

                    PageDifference thisDiff = LoadPageDiff(dt);
                    thisDiff.Time = period;
                    // Each period is compared with the period before it; the order of the loop is
                    // what sets that chain.
                    thisDiff.ComputeDifference(lastDiff);
                    lastDiff = thisDiff;
                    pageDiffs.Add(thisDiff);
                }
            }

            ReportTable norm = null;
            {
                ReportTable dt = null;
                String tableTitle = "New pages over time (min pageviews={0})".Fmt(AnalyticsFile.MinPageviews);
                dt = new ReportTable(tableTitle);
                // norm keeps a reference to the raw-count table, while dt is later replaced by its
                // normalized copy.
                norm = dt;
                if (!LoadSheetTable(dt)) {
                    dt.DefaultDecimalCount = 0;
                    dt.DefaultColumnWidth = "90px";
                    dt.AddIndexColumn();
                    dt.AddLabelsColumn("Time", AnalyticsFile.UIGranularity, "60px");
                    dt.AddDataColumn<double>("PageCount", ToCount("Pages"));
                    dt.AddDataColumn<double>("NewPageCount", ToCount("New Pages"));
                    dt.AddDataColumn<double>("Pageviews", ToCount("Pageviews"));
                    dt.AddDataColumn<double>("NewPageviews", ToCount("New Pageviews"), "110px");
                    dt.AddDataColumn<double>("Visits", ToCount("Visits"));
                    dt.AddDataColumn<double>("NewVisits", ToCount("New Visits"));

                    foreach (PageDifference pip in pageDiffs) {
                        DataRow dr = dt.Rows.Add();
                        dr["Time"] = pip.Time;
                        dr["PageCount"] = pip.PeriodPages.Count();
                        dr["NewPageCount"] = pip.NewPages.Count();
                        dr["Pageviews"] = pip.PeriodPageviews;
                        dr["NewPageviews"] = pip.NewPageviews;
                        dr["Visits"] = pip.PeriodVisits;
                        dr["NewVisits"] = pip.NewVisits;
                    }

                    // The ranking is set after all rows exist, in the order of the periods.
                    dt.SetRankingColumn();
                }

                {
                    // The normalized copy is taken before the grand-total row is added to norm.
                    // Its headers are rebuilt from norm's headers with the suffix removed and the
                    // normalized form applied.
                    ReportTable normtable = norm.Normalize();
                    foreach (DataColumn dc in normtable.DataColumnsIncludingTotals) {
                        string hn = norm.GetColumnHeader(dc);
                        normtable.ColumnHeaders[dc.ColumnName] = ToNorm(ToNoSuffix(hn));
                    }
                    dt = normtable;
                }

                if (norm.FooterCount == 0) {
                    norm.AddGrandTotalRow();
                }

                if (UnsupportedReportSheetTable) {
                    return;
                }

                {
                    double maxcount = dt.MaxProperDouble();

                    PrepareChartLabels(dt);

                    CustomChart cc = new CustomChart();
                    cc.Width = ChartWidth;
                    cc.Height = ChartHeight;
                    cc.Type = CustomChart.ChartType.Line;

                    cc.MaxDataCount = dt.ProperDataRows.Count();
                    cc.DataAxisMinimum = 0;
                    // The axis maximum is 1.2 times the largest value, so the highest point sits
                    // below the top of the chart.
                    cc.DataAxisMaximum = maxcount * 1.2;
                    cc.LabelAxisTitle = "New pages over time";
                    cc.LabelsColumn = dt.LabelsColumn;
                    cc.Series = dt.DataSeries;
                    cc.SerieTitles = dt.DataSerieTitles;
                    {
                        cc.DataTable = dt;
                        AddChart(cc);
                        AddSlideTable(dt);
                        AddIntermediateTableWithHeading(norm, norm.TableName);

                        // Per-period new-page tables need the downloaded PageDifference data, so
                        // they are skipped when the table came from a sheet.
                        if (downloaded && AnalyticsFile.IncludeSectionNewPagesOverTimeNewPageTables) {
                            foreach (PageDifference pip in pageDiffs) {
                                ReportTable rt1 = CreateNewPageTable(pip, "New Pages {0}, Min pageviews={1}".Fmt(pip.Time, AnalyticsFile.MinPageviews));
                                AddIntermediateTableWithHeading(rt1, rt1.TableName);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Downloads page paths with pageviews and visits for one granularity period starting at
        /// testDate. Only pages above the configured minimum pageviews are included. The rows are
        /// then turned into a PageDifference.
        /// </summary>
        private PageDifference LoadPageDiff(DateTime testDate) {
            DateTime endDate = AnalyticsFile.EndOfGranularity(testDate);

            QueryBuilder qb = GetRawQuery("");
            qb.SetSingleDimension("ga:pagePath");
            qb.SetMetrics("ga:pageviews", "ga:visits");
            qb.StartDate = testDate;
            qb.EndDate = endDate;
            qb.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            ReportTable dtw = DownloadTable(qb.ToString(), "Pages - {0} - {1}".Fmt(testDate.ToShortDateString(), endDate.ToShortDateString()), null, null);

            PageDifference pageDiff = LoadPageDiff(dtw);
            return pageDiff;
        }
        private PageDifference LoadPageDiff(ReportTable dt) {
            PageDifference pagediff = new PageDifference();

            foreach (DataRow dr in dt.DataRows) {
                string pp = dr.Get<string>("ga:pagePath");
                if (pp.IsNull()) {
                    continue;
                }

                int vs = dr.Get<int>("ga:visits");
                int pv = dr.Get<int>("ga:pageviews");
                // Everything from the first '?' onward is cut, so the same page with different
                // query strings is passed under a single path.
                string sanitized = pp.UpToCharacter('?');  //remove GET params
                pagediff.Add(sanitized, pv, vs);
            }

            // AccumulatedPages starts as a separate copy of this period's pages, so later changes
            // to it do not alter PeriodPages.
            pagediff.AccumulatedPages = new Dictionary<string, PageData>(pagediff.PeriodPages);
            return pagediff;
        }
        /// <summary>
        /// Lists one period's new pages, most pageviews first, with ranks and a grand-total row.
        /// The displayed count is capped at NumberOfObservations.
        /// </summary>
        private ReportTable CreateNewPageTable(PageDifference pd, string title) {
            ReportTable newpagetable = new ReportTable(title);

            newpagetable.MaxOutputCount = AnalyticsFile.NumberOfObservations;
            newpagetable.AddRankingColumn();
            newpagetable.AddLabelsColumn<string>("Path", "Path", "300px");
            newpagetable.AddDataColumn<int>("Pageviews", ToCount("Pageviews"), "80px");
            newpagetable.AddDataColumn<int>("Visits", ToCount("Visits"), "80px");

            foreach (KeyValuePair<string, PageData> kvp in pd.NewPages.OrderByDescending((p) => p.Value.PageViews)) {
                DataRow dr = newpagetable.Rows.Add();
                dr["Path"] = kvp.Key;
                dr["Pageviews"] = kvp.Value.PageViews;
                dr["Visits"] = kvp.Value.Visits;
            }

            newpagetable.SetRankingColumn();
            newpagetable.AddGrandTotalRow();

            return newpagetable;
        }
        #region Section 7
        /// <summary>
        /// False when the report has a time split, true otherwise.
        /// </summary>
        private bool OutputBaseAndSplitTablesForSection7 {
            get {
                if (AnalyticsFile.HasTimeSplit) {
                    return false;
                }

                return true;
            }
        }
        private bool IncludeExtraTablesForSection7 {
            get {
                // Extra tables are shown without a time split, or with one when all intermediate
                // tables are requested.
                return !AnalyticsFile.HasTimeSplit || IncludeAllIntermediateTables;
            }
        }
        /// <summary>
        /// Returns the column prefix for the specified OverTime
        /// The 'Period'-generic table need no prefix
        /// </summary>
        private string GetSection7Prefix(OverTime overtime) {
            string prefix = "";
            if (overtime == OverTime.Split) {
                prefix = "Split - " + AnalyticsFile.UISplitDate + " - ";
            } else if (overtime == OverTime.Period && AnalyticsFile.HasTimeSplit) {
                prefix = "Base - " + AnalyticsFile.UIDateSpan + " - ";
            }
            return prefix;
        }
        private void AddAnalysisSectionDescriptions() {
        }

        #region 7.1 Site profile Definitions
        private void AddSiteProfileSourcesAndGeo() {
            if (!AnalyticsFile.IncludeSectionSiteProfileSourcesAndRegions) {
                return;
            }

            DoSiteProfileSourcesAndGeo();
        }
        /// <summary>
        /// Builds the base-period table first and stores it in _mSiteProfileSourcesAndGeo. Then it
        /// runs the non-split chi test, which does nothing when statistics are off or a split
        /// exists. With a time split it also builds the split-period table, a coloured difference
        /// table, and chi tables that treat the split data as expected.
        /// </summary>
        private void DoSiteProfileSourcesAndGeo() {
            OpenSectionSlide("7.1 Visits - Visit types/Sources and Geo(s)");

            bool makesplitside = OutputBaseAndSplitTablesForSection7;
            ReportTable data1 = null, data2 = null;
            ReportTable gen = GenerateSiteProfileSourcesAndGeo(OverTime.Period, makesplitside, out data1, out data2);
            _mSiteProfileSourcesAndGeo = gen;

            AddSection7NonSplitChiTest(gen, data1, data2, true, TotalFunction.Sum);

            if (AnalyticsFile.HasTimeSplit) {
                ReportTable split_and___split_value2_data1 = null, split_and___split_value2_data2 = null;
                ReportTable splitvalue2 = GenerateSiteProfileSourcesAndGeo(OverTime.Split, makesplitside, out split_and___split_value2_data1, out split_and___split_value2_data2);

                // The difference is computed from the split-period table against the base-period
                // table.
                ReportTable splitsplit = splitvalue2.ComputeDifferenceTable(gen);
                splitsplit.ApplyDifferenceDataCellColors(GetColorFactory());
                AddSlideTable(splitsplit);

                if (IncludeIntermediateTables) {
                    AddSlideTable(gen);
                    AddSlideTable(splitvalue2);
                }

                if (AnalyticsFile.ApplyStatistics) {
                    AddSection7ChiSplitTables(data1, split_and___split_value2_data1);
                    // The second chi table is added only when the base generation produced a
                    // second data table.
                    if (data2 != null) {
                        AddSection7ChiSplitTables(data2, split_and___split_value2_data2);
                    }
                }
            }
        }
        #endregion 7.1 Site profile Definitions
        #endregion // end section 7
    }
}
