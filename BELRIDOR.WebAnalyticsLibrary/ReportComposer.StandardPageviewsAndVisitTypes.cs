/*
 * Builds page-level report sections: ranked pageview tables for exit and bouncing pages,
 * pageviews-per-visit tables by source and by region, and page-depth distributions per category
 * path or per geo. Data moves from query strings built with QueryBuilder, through DownloadTables
 * or DownloadTable into ReportTable objects, then into laid-out report tables, charts and slides.
 * The download methods fill shared _m… fields that the Add methods read later. The exit-pages
 * section downloads only when no report sheet is set. Whenever LoadSheetTable succeeds, a table's
 * build block is skipped.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using BELRIDOR.AppLibrary;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.ChartLibrary;
using System.Windows.Controls;
using System.Windows;

namespace BELRIDOR.WebAnalyticsLibrary
{
    //-----------------------------------------------------------------------//
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
    {
        //-------------------------------------------------------------------//
        protected ReportTable AddStandardPageviews(string heading, ReportTable src, ReportTable srcsplit, ReportTable allsrc, ReportTable allsrcsplit, string dim)
        {
            var page = new ReportTable(heading);

            // When LoadSheetTable returns true, none of the column setup, row filling or totals
            // below runs, and the method goes straight to the chart and slide steps with the table
            // as loaded.
            if (!LoadSheetTable(page))
            {
                // Paths come from both the main and the split source for the given dimension
                // column, and each path yields one row below.
                var paths = GetSourcePathsROPCategoryEnabled(src, srcsplit, dim);

                page.DefaultColumnWidth = "80px";
                page.DefaultDecimalCount = 0;

                page.AddRankingColumn();
                page.AddLabelsColumn("Path", "Path");

                page.ColumnFormats["Path"] = ValueFormat.StringSpecific;

                page.AddLabelsColumn("Title", "Title");
                // Title is added as a second labels column, but Path is the one used as the row
                // label and as the total-row label later.
                page.LabelsColumn = "Path";

                // The percent columns stay empty while rows are added; SetPercentColumn fills them
                // once every row, Remaining included, exists.
                page.AddDataColumn<double>("Pageviews%", ToPercent("Pageviews"));
                if (srcsplit != null)
                    page.AddDataColumn<double>("Split%", SplitPercentLabel);


                page.AddDataColumn<int>("Pageviews#", ToCount("Pageviews"));
                if (srcsplit != null)
                {
                    page.AddDataColumn<int>("Split#", SplitLabel);

                    // With a split, the two count and percent headers are renamed to the file's
                    // base name so the base and split series can be told apart.
                    page.ColumnHeaders["Pageviews%"] = ToPercent(AnalyticsFile.UIBaseName);
                    page.ColumnHeaders["Pageviews#"] = ToCount(AnalyticsFile.UIBaseName);
                }

                foreach (var path in paths)
                {
                    // Several source rows can share one path (for example with different titles),
                    // so their pageviews are summed and only the first title found is shown.
                    var rows = SelectPagePathsROPCategoryEnabled(src, path, dim).ToList();
                    var rowNew = page.Rows.Add();
                    rowNew["Path"] = Value.GetStringValue(path, SharedStrings.NotSet);

                    if (src.Columns.Contains("ga:pageTitle"))
                    {
                        rowNew["Title"] = rows.Select(p => p["ga:pageTitle"]).FirstOrDefault();
                    }

                    // Field<int> requires ga:pageviews to hold a non-null int in every matching
                    // row.
                    rowNew["Pageviews#"] = rows.Sum(p => p.Field<int>("ga:pageviews"));
                    if (srcsplit != null)
                    {
                        var totalsplit = SelectPagePathsROPCategoryEnabled(srcsplit, path, dim);
                        // A path with no rows in the split source gets a split count of 0.
                        rowNew["Split#"] = totalsplit.Sum(p => p.Field<int>("ga:pageviews"));
                    }
                }

                // The Remaining row holds pageviews outside the listed paths: with an allsrc total
                // of 1000 and a src total of 850, Remaining is 150.
                if (allsrc != null)
                {
                    DataRow all = null;
                    var alltotal = allsrc.DataRows.Sum(p => p.Field<int>("ga:pageviews"));
                    var srctotal = src.DataRows.Sum(p => p.Field<int>("ga:pageviews"));
                    var remainingTotal = alltotal - srctotal;

                    var alltotalsplit = 0;
                    var srctotalsplit = 0;
                    var remainingTotalSplit = 0;
                    if (allsrcsplit != null)
                    {
                        alltotalsplit = allsrcsplit.DataRows.Sum(p => p.Field<int>("ga:pageviews"));
                        // Without srcsplit the split subtotal is 0, so the whole split total
                        // counts as remaining.
                        srctotalsplit = (srcsplit != null) ? srcsplit.DataRows.Sum(p => p.Field<int>("ga:pageviews")) : 0;
                        remainingTotalSplit = alltotalsplit - srctotalsplit;
                    }


                    // The row is added if either remainder is positive; when both are zero or
                    // negative, no Remaining row appears.
                    if ((remainingTotal > 0) || (remainingTotalSplit > 0))
                    {
                        all = page.Rows.Add();
                        all["Path"] = "Remaining";
                        all["Pageviews#"] = remainingTotal;
                        if (allsrcsplit != null)
                        {
                            all["Split#"] = remainingTotalSplit;
                        }
                    }
                }

                // Ranking and percentages are set after Remaining is added and before
                // AddGrandTotalRow, so they are computed while the grand-total row does not yet
                // exist.
                page.SetRankingColumn();
                page.SetPercentColumn("Pageviews#", "Pageviews%");
                if (srcsplit != null)
                {
                    page.SetPercentColumn("Split#", "Split%");
                }

                page.TotalRowLabelColumn = "Path";

                page.AddGrandTotalRow();

                // The output is capped at the configured observation count; 40 data rows with
                // NumberOfObservations of 25 gives 25.
                page.MaxOutputCount = Math.Min(page.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);

                // The chi-square column needs both a split and statistics enabled; without a split
                // the Split# column would not exist.
                if (AnalyticsFile.HasSplit && AnalyticsFile.ApplyStatistics)
                {
                    AddChiSquareColumnTo(page, "Pageviews#", "Split#", "Chi Ent.");
                }
            }

            // An unsupported sheet table is returned without a chart or slide.
            if (UnsupportedReportSheetTable)
                return page;

            // The series are percent columns, which is why the data axis is fixed to 0–100.
            var lseries = new StringList();
            lseries.Add("Pageviews%");
            if (srcsplit != null)
                lseries.Add("Split%");

            var lchart = new CustomChart();
            lchart.MaxDataCount = page.MaxOutputCount;

            lchart.EnableLegend = false;

            lchart.DataAxisMinimum = 0;
            lchart.DataAxisMaximum = 100;

            {
                lchart.Type = AnalyticsFile.DefaultChartType;
                lchart.LabelsColumn = "Path";

                // Pie charts label slices by path; every other chart type labels points by rank
                // number instead.
                if (lchart.Type != CustomChart.ChartType.Pie)
                {
                    lchart.LabelsColumn = "Ranking";
                }
            }

            lchart.Width = ChartWidth;
            lchart.Height = ChartHeight;
            lchart.Series = lseries;
            lchart.SerieTitles = page.DataSerieTitles;
            lchart.DataTable = page;
            // The chart is added before the table slide, so it comes first in the output.
            AddChart(lchart, ChartSuffix.SplitInfo);

            AddSlideTable(page);

            return page;
        }

        /// <summary>
        /// Two queries are sent, both including only bouncing visits and applying the
        /// minimum-pageviews filter. The first lists paths and titles, capped to
        /// NumberOfObservations. The second asks only for the pageviews metric with no dimensions,
        /// giving the totals that AddStandardPageviews uses for its Remaining row. The result
        /// depends only on the main table being non-null.
        /// </summary>
        bool DownloadBouncerPagesData()
        {
            //--- Getting Bouncer pages
            var bpq = "dimensions=ga:pagePath,ga:pageTitle&metrics=ga:pageviews";
            var query = new QueryBuilder(bpq);

            query.SetBouncers(FilterType.Include);
            // Limits the result to NumberOfObservations rows, keyed on ga:pageviews.
            query.SetMaxNumberOfObservations("ga:pageviews", AnalyticsFile.NumberOfObservations);
            query.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            DownloadTables(query.ToString(), out _mBouncerPages, out _mBouncerPagesForSplit, "Bouncing pages");

            //--- Getting all Bouncer pages
            var apq = "";
            // Starts from an empty query, so the metric is set explicitly and no dimensions are
            // added.
            var allquery = new QueryBuilder(apq);

            allquery.SetMetrics(new string[] { "ga:pageviews" });
            allquery.SetBouncers(FilterType.Include);
            allquery.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            DownloadTables(allquery.ToString(), out _mBouncerPagesAll, out _mBouncerPagesForSplitAll, "Bouncing pages - Totals");


            return _mBouncerPages != null;
        }

        //-------------------------------------------------------------------//
        void AddExitPages()
        {
            if (!AnalyticsFile.IncludeSectionExitPages) return;

            var section = "4.6 Exit pages";
            OpenSectionSlide(section);

            // The section stops right after its slide is opened if the category-only check fails.
            if (!CheckROPCategoriesOnly())
                return;

            AddROPInfoCategoriesOnly();

            // Data is downloaded only when no report sheet is set; with a sheet,
            // AddStandardPageviews is still called and relies on LoadSheetTable.
            var load = (AnalyticsFile.ReportSheet == null);
            if (load && !DownloadExitPagesData()) return;

            // The dimension passed here must match the path dimension of the exit-pages query.
            AddStandardPageviews("Exit pages", _mExitPages, _mExitPagesForSplit, _mExitPagesAll, _mExitPagesForSplitAll, "ga:exitPagePath");
        }

        bool DownloadExitPagesData()
        {
            //--- Getting Exit pages
            var epq = "dimensions=ga:exitPagePath,ga:pageTitle&metrics=ga:pageviews";
            var query = new QueryBuilder(epq);

            // Bouncing visits are excluded here, where the bouncing-pages download includes them;
            // the query is otherwise built the same way.
            query.SetBouncers(FilterType.Exclude);
            query.SetMaxNumberOfObservations("ga:pageviews", AnalyticsFile.NumberOfObservations);
            query.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            DownloadTables(query.ToString(), out _mExitPages, out _mExitPagesForSplit, "Exit pages");

            //--- Getting all Exit pages
            var apq = "";
            var allquery = new QueryBuilder(apq);

            allquery.SetMetrics(new string[] { "ga:pageviews" });
            allquery.SetBouncers(FilterType.Exclude);
            allquery.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            DownloadTables(allquery.ToString(), out _mExitPagesAll, out _mExitPagesForSplitAll, "Exit pages - Totals");


            return _mExitPages != null;
        }

        //-------------------------------------------------------------------//
        void AddPageViewsVisitTypes()
        {
            if (!AnalyticsFile.IncludeSectionPageViewsVisitTypes)
                return;

            DoPageViewsVisitTypes();
        }

        //-------------------------------------------------------------------//
        void DoPageViewsVisitTypes()
        {
            var section = "7.4 Pageviews - Visit types/Sources and Geo(s)";
            OpenSectionSlide(section);

            if (!CheckROP())
                return;

            // Passed on to GeneratePageViewsVisitTypes; when true, that method adds the combined
            // table's slide itself.
            var semiIntermediate = OutputBaseAndSplitTablesForSection7;

            AddROPInfo();

            ReportTable sourceTimersBase = null;
            ReportTable geoTimersBase = null;
            var baseTable = GeneratePageViewsVisitTypes(OverTime.Period, semiIntermediate,
                out sourceTimersBase, out geoTimersBase);

            // The chi test without a split runs on the period tables before any split handling.
            AddSection7NonSplitChiTest(baseTable, sourceTimersBase, geoTimersBase);

            if (AnalyticsFile.HasTimeSplit)
            {
                ReportTable sourceTimersSplit = null;
                ReportTable geoTimersSplit = null;
                var splitTable = GeneratePageViewsVisitTypes(OverTime.Split, semiIntermediate,
                    out sourceTimersSplit, out geoTimersSplit);

                // The difference table is computed from the split table against the base table and
                // colored before it is added; base and split tables follow it only when
                // intermediate tables are requested.
                var ldifftable = splitTable.ComputeDifferenceTable(baseTable);
                ldifftable.ApplyDifferenceDataCellColors(GetColorFactory());
                AddSlideTable(ldifftable);

                if (IncludeIntermediateTables)
                {
                    AddSlideTable(baseTable);
                    AddSlideTable(splitTable);
                }

                if (AnalyticsFile.ApplyStatistics)
                {
                    AddSection7ChiSplitTables(sourceTimersBase, sourceTimersSplit);
                    if (geoTimersBase != null)
                    {
                        AddSection7ChiSplitTables(geoTimersBase, geoTimersSplit);
                    }
                }
            }
        }

        /// <summary>
        /// Builds three tables for one time slice, and each cell is pageviews divided by visits.
        /// The first table has one row per source and one column per timer. The second has one row
        /// per area and one column per timer. The third stacks the rows of the first two under
        /// section headers. The out parameters return the first two tables for the chi tests, and
        /// the combined table is the return value.
        /// </summary>
        ReportTable GeneratePageViewsVisitTypes(OverTime overtime, bool semiIntermediate,
            out ReportTable sourceTimers, out ReportTable geoTimers)
        {
            var prefix = GetSection7Prefix(overtime);

            sourceTimers = null;
            geoTimers = null;

            // With ROP excluded, visits come from a second query with its page filters removed,
            // while pageviews still come from the filtered query.
            var mode = RestOfMode.NA;

            if (!AnalyticsFile.IncludeROP)
            {
                mode = RestOfMode.ExcludeROP;
            }

            //--- Displaying pageviews per visits, for pageview splits (eg period, split, none) and media
            var medium = new ReportTable(prefix + "Sources and Visit Types");
            sourceTimers = medium;
            if (!LoadSheetTable(medium))
            {
                medium.DefaultColumnWidth = "100px";
                medium.DefaultDecimalCount = 1;
                medium.AddLabelsColumn("Source");
                foreach (var qmedium in AnalyticsFile.QueryMediaWithROS)
                {
                    var source = qmedium.UIName;
                    var r = medium.Rows.Add();
                    r["Source"] = source;

                    foreach (var q in GetTimersPerMedium(qmedium, overtime, mode))
                    {
                        var timer = q.Name;
                        // AcquireDataColumn reuses a column when the name already exists, so each
                        // timer gets one column shared by all sources.
                        var dataColumn = medium.AcquireDataColumn<double>(timer);
                        medium.ColumnWidths[timer] = GetVisitTypesWidth(timer);

                        var tableName = "{0} - {1}".Fmt(timer, qmedium.UIName);
                        var t = DownloadTable(q.ToString(), tableName, timer, qmedium.Name);

                        var table = t;
                        if ((mode == RestOfMode.ExcludeROP) ||
                            (mode == RestOfMode.ExcludeROWandROP))
                        {
                            var qa = new QueryBuilder(q.ToString());
                            qa.RemovePageFilters();

                            table = DownloadTable(qa.ToString(), tableName + " - All", timer, qmedium.Name);
                        }

                        // Example: filtered pageviews 300 over 150 unfiltered visits gives 2.0;
                        // zero visits leaves the average at 0 instead of dividing.
                        var sumvisits = table.SumDouble("ga:visits");
                        var pageviews = t.SumDouble("ga:pageviews");
                        var average = 0.0;
                        if (sumvisits != 0)
                        {
                            average = pageviews / sumvisits;
                        }

                        r[dataColumn] = average;

                        // The raw visits and pageviews are stored on the cell style under the same
                        // keys AddAverageColumnAndRow is given below.
                        medium.AcquireCellStyle(dataColumn, r).Properties["ga:visits"] = sumvisits;
                        medium.AcquireCellStyle(dataColumn, r).Properties["ga:pageviews"] = pageviews;
                    }
                }

                // Called after every source row and timer column exists.
                AddAverageColumnAndRow(medium, "ga:visits", "ga:pageviews");
            }

            if (semiIntermediate && IncludeAllIntermediateTables)
                AddDelayedIntermediateTable(medium.LongTableName, medium);

            GenerateAverageTable(sourceTimers, prefix + "Sources and Visit Types - Pageviews/Visits", "ga:visits", "ga:pageviews");

            //--- Displaying visits per timer, per geo
            var regio = new ReportTable(prefix + "Regions and Visit Types");
            geoTimers = regio;
            {
                if (!LoadSheetTable(regio))
                {
                    regio.DefaultColumnWidth = "100px";
                    regio.DefaultDecimalCount = 1;
                    regio.AddLabelsColumn("Area");
                    foreach (var q in GetTimers())
                    {
                        // Each timer returns a set of area tables, and each table becomes one
                        // cell.
                        var temp = DownloadGeographicAreasDataForTimer(q, overtime, mode);

                        foreach (var table in temp)
                        {
                            var dataColumn = regio.AcquireDataColumn<double>(q.Name);
                            regio.ColumnWidths[q.Name] = GetVisitTypesWidth(q.Name);

                            // AcquireLabelRow keys rows by the table's short name, so the same
                            // area found under several timers fills one row.
                            var row = regio.AcquireLabelRow(table.ShortTableName);

                            var r = table;
                            if ((mode == RestOfMode.ExcludeROP) ||
                                (mode == RestOfMode.ExcludeROWandROP))
                            {
                                var qa = new QueryBuilder(table.SourceQuery);
                                qa.RemovePageFilters();

                                // The unfiltered table is used only for its visit count; pageviews
                                // still come from the filtered table.
                                r = DownloadTable(qa.ToString(), table.TableName + " - All", 
                                    null, null);
                            }

                            var sumvisits = r.SumDouble("ga:visits");
                            var pageviews = table.SumDouble("ga:pageviews");
                            var average = 0.0;
                            if (sumvisits != 0)
                            {
                                average = pageviews / sumvisits;
                            }

                            row[dataColumn] = average;
                            regio.AcquireCellStyle(dataColumn, row).Properties["ga:visits"] = sumvisits;
                            regio.AcquireCellStyle(dataColumn, row).Properties["ga:pageviews"] = pageviews;
                        }
                    }

                    AddAverageColumnAndRow(regio, "ga:visits", "ga:pageviews");
                }

                // The region table joins the delayed intermediate tables under the same condition
                // as the source table.
                if (semiIntermediate && IncludeAllIntermediateTables)
                    AddDelayedIntermediateTable(regio.LongTableName, regio);

                //--- Finally query total visitors and total visitors per timer
                var finalTable = new ReportTable("Visit types/Sources and Geo(s)");
                finalTable.LongTableName = prefix + finalTable.TableName;
                if (!LoadSheetTable(finalTable))
                {
                    finalTable.AddLabelsColumn("X", "", "100px");

                    finalTable.DefaultColumnWidth = "100px";
                    finalTable.DefaultDecimalCount = 1;

                    finalTable.AddDataColumns(sourceTimers);
                    finalTable.AddColumnDefinitionFrom(sourceTimers, "Avg");

                    // RowSectionHeaders is keyed by the current row count, which is the index of
                    // the next row added.
                    finalTable.RowSectionHeaders[finalTable.Rows.Count] = "Sources";
                    foreach (var r in sourceTimers.ProperDataRows)
                    {
                        var rnew = finalTable.Rows.Add();
                        // Column 0 of the source table is its labels column.
                        rnew["X"] = r.Field<string>(0);
                        IndentLabel(rnew, "X");

                        foreach (DataColumn col in sourceTimers.DataColumns)
                            rnew[col.ColumnName] = r[col.ColumnName];

                        rnew["Avg"] = r["Avg"];
                    }

                    finalTable.RowSectionHeaders[finalTable.Rows.Count] = "Geo(s)";
                    foreach (var r in geoTimers.ProperDataRows)
                    {
                        var area = r.Field<string>(0);

                        var rnew = finalTable.Rows.Add();
                        rnew["X"] = area;
                        IndentLabel(rnew, "X");

                        foreach (DataColumn col in geoTimers.DataColumns)
                            rnew[col.ColumnName] = r[col.ColumnName];

                        rnew["Avg"] = r["Avg"];
                    }

                    // Footer rows come from the source table only.
                    finalTable.AddFooterRowsFrom(sourceTimers);
                }

                finalTable.ApplyProperDataCellColors(GetColorFactory());
                // The Avg column gets its own coloring pass after the data cells are colored.
                finalTable.ApplyProperDataCellColors(GetColorFactory(), (new string[] { "Avg" }));

                // The combined table is always returned, but it is placed on a slide only in
                // semi-intermediate mode.
                if (semiIntermediate)
                    AddSlideTable(finalTable);

                return finalTable;
            }
        }

        void AddPageDepthsPerPath()
        {
            // The check uses PageCategoryPaths, but the loop walks PageCategoryPathsWithROP.
            if (AnalyticsFile.PageCategoryPaths.Count() == 0)
                return;

            AddCategoryLegend("Legend - Number of pages viewed per Category");

            var pages = new ReportTable("Number of pages viewed per Category");

            //--- Column setup
            pages.DefaultColumnWidth = "60px";
            pages.DefaultDecimalCount = 0;
            pages.AddLabelsColumn<int>("Depth", "Depth", "50px");

            //--- Prepare data, because we need to compute ROP upfront
            var listOfTables = new ReportTableSet();

            var listOfSerieNames = new StringList();
            var listOfSerieRealNames = new StringList();

            //--- And adding a data column for the timer
            int i = 1;
            // i grows for every path, ROP included, so with paths A, ROP, B the columns are
            // "Category 1", the ROP path's text and "Category 3".
            foreach (var path in AnalyticsFile.PageCategoryPathsWithROP)
            {
                var extra = "";
                var query = GetQuery(extra);

                query.SetSingleDimension("ga:pageDepth");
                query.SetMetrics(new string[] { "ga:visits" });
                query.SetQueryPathFilter(path);
                query.SetSort(SortOrder.Ascending, "ga:pageDepth");

                var maybe = "Category {0}".Fmt(i.ToString());
                if (path.PathType == QueryPath.Type.ROP)
                {
                    maybe = path.ToString();
                }

                var vs = maybe + "%";
                var colname = maybe;
                var serie = "%";

                pages.AddDataColumn<int>(colname, colname, "80px");
                // Each path gets a count column and a "%" column; DataSerieTitles maps the percent
                // column back to the count column's name for charts.
                pages.AddDataColumn<double>(vs, serie, "30px");

                pages.DataSerieTitles[vs] = colname;

                // The two name lists and listOfTables are filled in the same order, so equal
                // indexes refer to the same path.
                listOfSerieNames.Add(vs);
                listOfSerieRealNames.Add(colname);

                var title = "Page depths - {0}".Fmt(path.ToString());
                var table0 = DownloadTable(query.ToString(), colname, title, null);

                listOfTables.Add(table0);

                //--- Query --> result
                i += 1;
            }

            // AddPageDepths receives the empty-row table, the downloaded tables and the parallel
            // name lists, and builds the rows from them.
            AddPageDepths(pages, listOfTables, listOfSerieNames, listOfSerieRealNames);
        }

        void AddPageDepthsPerGeo()
        {
            if (!AnalyticsFile.HasGeos)
                return;

            var pages = new ReportTable("Number of pages viewed per Geo");

            //--- Column setup
            pages.DefaultColumnWidth = "80px";
            pages.DefaultDecimalCount = 0;
            pages.AddLabelsColumn<int>("Depth", "Depth", "50px");

            //--- Prepare data, because we need to compute ROP upfront
            var listOfTables = new ReportTableSet();

            var listOfSerieNames = new StringList();
            var listOfSerieRealNames = new StringList();

            //--- And adding a data column for the timer
            foreach (var geo in GetGeos())
            {
                // The name is read before the query is changed below.
                var name = geo.Name;

                //--- Create a no-period query without media medium
                geo.RemoveTimeDimensions();
                geo.SetMediumFilter(null);

                // The geo query now returns one row per page depth, holding visits in ascending
                // depth order.
                geo.SetSingleDimension("ga:pageDepth");
                geo.SetMetrics(new string[] { "ga:visits" });
                geo.SetSort(SortOrder.Ascending, "ga:pageDepth");

                var vs = name + "%";
                var serie = "%";

                pages.AddDataColumn<int>(name, name, "100px");
                pages.AddDataColumn<double>(vs, serie, "30px");

                pages.DataSerieTitles[vs] = name;

                listOfSerieNames.Add(vs);
                listOfSerieRealNames.Add(name);

                var title = "Page depths - Geo - {0}".Fmt(name);
                var table0 = DownloadTable(geo.ToString(), name, title, geo.Name);

                listOfTables.Add(table0);

                //--- Query --> result
            }

            // Same final step as the per-path variant, with columns per geo.
            AddPageDepths(pages, listOfTables, listOfSerieNames, listOfSerieRealNames);
        }

        //-------------------------------------------------------------------//
        void AddNumberOfVisits()
        {
            if (!AnalyticsFile.IncludeSectionNumberOfVisits)
                return;

            // The section number is passed to the overload that builds the section.
            AddNumberOfVisits("1.2");
        }

        //-------------------------------------------------------------------//
        void AddDaysBetweenVisits()
        {
            // No include flag is checked here before building the section.
            AddDaysBetweenVisits("1.6");
        }


        //-------------------------------------------------------------------//
        void AddVisitorsOverTime()
        {
            if (!AnalyticsFile.IncludeSectionVisitorsOverTime)
                return;

            AddVisitorsOverTime("1.1");
        }

        //-------------------------------------------------------------------//
        void AddSourcesAndCategoriesOverTime()
        {
            if (!AnalyticsFile.IncludeSectionSourcesAndCategoriesOverTime)
                return;

            OpenSectionSlide("2.1 Selected sources over time");

            // The same rule as the exit-pages section: data is downloaded only when no report
            // sheet is set, and the section stops if the download fails.
            var load = (AnalyticsFile.ReportSheet == null);
            if (load && !DownloadVisitorsData()) return;
            
            // The visitor tables filled by DownloadVisitorsData are drawn on ga:visits.
            AddVistors("2.1", "", _mVisitors, _mVisitorsSplit, "ga:visits", null);
        }
    }
}
