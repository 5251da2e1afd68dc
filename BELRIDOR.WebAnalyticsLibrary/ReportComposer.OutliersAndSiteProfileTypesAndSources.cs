/*
 * Builds report tables that break visits and pageviews down by geographic area against traffic
 * sources and visit types, ranks the busiest and quietest days as outliers, and opens the
 * bouncing-pages section. The two Generate methods follow the same path: a sources-by-geo table
 * and a visit-types-by-geo table are each taken from LoadSheetTable or built from per-area
 * downloads, and both are then merged into one "branch" table with a Sources section and a Visit
 * Types section. DoOutliers downloads daily visits, keeps them in _mOutliers and the top day in
 * _mTopOutlier, and passes them to AddOutliers. When a split exists, the split tables are queued
 * as delayed intermediate tables, joined by AddCombinedOutliers, and emitted by
 * FlushDelayedIntermediateTables.
 */
using System;
using System.Windows;
using System.Linq;
using System.Data;

using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
    {
        /// <summary>
        /// Returns a table of pageviews per visit for each source and visit type in each geographic
        /// area. The two intermediate tables it builds or loads are handed back through sourceGeos
        /// and timerGeos. Each cell is pageviews divided by visits summed over that area's
        /// download. For example, 300 pageviews over 120 visits gives 2.5.
        /// </summary>
        private ReportTable GeneratePageViewsGeos(OverTime overtime, bool semiIntermediate, out ReportTable sourceGeos, out ReportTable timerGeos)
        {
            string prefix = GetSection7Prefix(overtime);
            sourceGeos = null;
            timerGeos = null;

            // Rest-of-profile rows are excluded from the geographic downloads only when the
            // analytics file does not include them; otherwise the mode stays NA.
            RestOfMode cmode = RestOfMode.NA;
            if (!AnalyticsFile.IncludeROP)
            {
                cmode = RestOfMode.ExcludeROP;
            }

            ReportTable src = new ReportTable(prefix + "Sources and Geo(s)");
            sourceGeos = src;

            // The table is built from downloads only when LoadSheetTable returns false; a loaded
            // table is used as it stands.
            if (!LoadSheetTable(src))
            {
                src.AddLabelsColumn("Source");
                src.DefaultColumnWidth = "100px";
                src.DefaultDecimalCount = 1;

                sourceGeos = src;

                foreach (QueryMedium qmedium in AnalyticsFile.QueryMediaWithROS)
                {
                    string mediumName = qmedium.UIName;
                    DataRow srcRow = src.Rows.Add();
                    srcRow["Source"] = mediumName;
                    ReportTable[] gsrcs = DownloadGeographicAreasDataForMedium(qmedium, overtime, cmode).ToArray();
                    foreach (ReportTable gsrc in gsrcs)
                    {
                        // Columns are looked up by the area's short name, so each geographic area
                        // becomes one column shared by every source row, created the first time
                        // any medium returns it.
                        DataColumn srcCol = src.AcquireDataColumn<double>(gsrc.ShortTableName);
                        int srcVisits = gsrc.SumInt("ga:visits");
                        int srcPageviews = gsrc.SumInt("ga:pageviews");
                        double pageviewsPerVisit = 0.0;
                        // A source with zero visits in an area gets 0.0 rather than a division by
                        // zero.
                        if (srcVisits!=0)
                        {
                            pageviewsPerVisit = ((double)srcPageviews)/((double)srcVisits);
                        }
                        srcRow[srcCol] = pageviewsPerVisit;
                        // The raw visit and pageview counts are kept on the cell's style
                        // properties under the same keys that are later passed to
                        // AddAverageColumnAndRow and GenerateAverageTable.
                        src.AcquireCellStyle(srcCol, srcRow).Properties["ga:visits"] = srcVisits;
                        src.AcquireCellStyle(srcCol, srcRow).Properties["ga:pageviews"] = srcPageviews;
                    }
                }
                // The average column and row are computed from those stored counts, not from the
                // ratio cells.
                AddAverageColumnAndRow(src, "ga:visits", "ga:pageviews");
            }

            // The intermediate table is queued only when the caller asked for semi-intermediate
            // output and all intermediate tables are enabled.
            if (semiIntermediate)
            {
                if (IncludeAllIntermediateTables)
                {
                    AddDelayedIntermediateTable(src.LongTableName, src);
                }
            }

            // GenerateAverageTable runs whether the source table was loaded or built.
            GenerateAverageTable(sourceGeos, prefix + "Sources and Geo(s) - Pageviews/Visits", "ga:visits", "ga:pageviews");

            ReportTable timers = new ReportTable(prefix + "Visit Types and Geo(s)");

            timerGeos = timers;

            if (!LoadSheetTable(timers))
            {
                timers.DefaultColumnWidth = "100px";
                timers.DefaultDecimalCount = 1;

                timers.AddLabelsColumn("Type", "Type");
                foreach (QueryBuilder timer in GetTimers())
                {
                    string timerName = timer.Name;
                    DataRow tmrRow = timers.Rows.Add();
                    tmrRow["Type"] = timerName;
                    // Each visit type is handled like a medium above: one row, one column per
                    // returned area, and the ratio with its raw counts stored on the cell style.
                    ReportTable[] gtmrs = DownloadGeographicAreasDataForTimer(timer, overtime, cmode).ToArray();
                    foreach (ReportTable gtmr in gtmrs)
                    {
                        DataColumn tmrCol = timers.AcquireDataColumn<double>(gtmr.ShortTableName);
                        int tmrVisits = gtmr.SumInt("ga:visits");
                        int tmrPageviews = gtmr.SumInt("ga:pageviews");
                        double timerPageviewsPerVisit = 0.0;
                        if (tmrVisits != 0)
                        {
                            timerPageviewsPerVisit = ((double)tmrPageviews) / ((double)tmrVisits);
                        }
                        tmrRow[tmrCol] = timerPageviewsPerVisit;
                        timers.AcquireCellStyle(tmrCol, tmrRow).Properties["ga:visits"] = tmrVisits;
                        timers.AcquireCellStyle(tmrCol, tmrRow).Properties["ga:pageviews"] = tmrPageviews;
                    }
                }
                AddAverageColumnAndRow(timers, "ga:visits", "ga:pageviews");
            }

            if (semiIntermediate)
            {
                if (IncludeAllIntermediateTables)
                {
                    AddDelayedIntermediateTable(timers.LongTableName, timers);
                }
            }

            // The merged table's short name has no prefix, so the period and split versions share
            // it; only LongTableName carries the prefix.
            ReportTable branch = new ReportTable("Geo(s) - Visit Types and Sources");
            branch.LongTableName = prefix + branch.TableName;

            if (!LoadSheetTable(branch))
            {
                branch.AddLabelsColumn("X", "");
                branch.DefaultColumnWidth = "100px";
                branch.DefaultDecimalCount = 1;

                // The column set comes only from the source table. Visit-type rows are copied by
                // these same column names, so the visit-type table needs matching area columns.
                branch.AddDataColumns(sourceGeos);

                branch.AddColumnDefinitionFrom(sourceGeos, "Avg");

                // RowSectionHeaders is keyed by the index of the row where a section starts; the
                // current row count is the index the next added row will get.
                branch.RowSectionHeaders[branch.Rows.Count] = "Sources";

                foreach (QueryMedium qmedium in AnalyticsFile.QueryMediaWithROS)
                {
                    string mediumName = qmedium.UIName;
                    DataRow mediumRow = branch.Rows.Add();
                    mediumRow["X"] = mediumName;
                    IndentLabel(mediumRow, "X");

                    // Single requires exactly one source row with this UI name; it throws if the
                    // name is missing or appears twice.
                    DataRow mediumDataRow = sourceGeos.DataRows.Single(p => p.Field<string>("Source") == mediumName);

                    foreach (DataColumn mediumDataCol in branch.DataColumns)
                    {
                        mediumRow[mediumDataCol.ColumnName] = mediumDataRow[mediumDataCol.ColumnName];
                    }
                    mediumRow["Avg"] = mediumDataRow["Avg"];
                }

                branch.RowSectionHeaders[branch.Rows.Count] = "Visit Types";

                double TOTAL = timers.GetBottomRightTotal<double>();

                // The visit-type labels are read from the first column of the timer table's
                // ProperDataRows, in that table's order.
                foreach (string timerName in timers.ProperDataRows.Select(p => p[0].ToString()))
                {
                    DataRow timerRow = branch.Rows.Add();
                    timerRow["X"] = timerName;
                    IndentLabel(timerRow, "X");

                    DataRow timerDataRow = timers.DataRows.Single(p => p.Field<string>("Type") == timerName);

                    foreach (DataColumn timerDataCol in branch.DataColumns)
                    {
                        timerRow[timerDataCol.ColumnName] = timerDataRow[timerDataCol.ColumnName];
                    }
                    // The Avg value is copied separately because AddColumnDefinitionFrom adds the
                    // Avg column, while the loop above only copies the columns listed in
                    // DataColumns.
                    timerRow["Avg"] = timerDataRow["Avg"];
                }

                // Footer rows come from the source table only.
                branch.AddFooterRowsFrom(sourceGeos);
            }

            // Colours are applied to the data cells and, in a second call, to the Avg column; both
            // run for loaded and built tables.
            branch.ApplyProperDataCellColors(GetColorFactory());
            branch.ApplyProperDataCellColors(GetColorFactory(), "Avg");

            // The merged table is placed on a slide only in semi-intermediate mode, but it is
            // returned in every case.
            if (semiIntermediate)
            {
                AddSlideTable(branch);
            }

            return branch;
        }

        /// <summary>
        /// Adds the continents breakdown under section number "3.2".
        /// </summary>
        private void AddContinents()
        {
            AddContinents("3.2");
        }

        /// <summary>
        /// Builds section 7.3. It returns early when the section is disabled or CheckGeos fails. It
        /// then produces the period table and runs the non-split chi test on it with
        /// percent-average totals. When the file has a time split, it also builds the split table
        /// and shows the split-minus-period difference table. The chi split tables are added only
        /// when statistics are enabled.
        /// </summary>
        private void AddSiteProfileTypesAndSources()
        {
            if (!AnalyticsFile.IncludeSectionSiteProfileTypesAndSources)
            {
                return;
            }
            OpenSectionSlide("7.3 Visits - Geo(s)/Visit types and Sources");
            if (!CheckGeos())
            {
                return;
            }

            bool output = OutputBaseAndSplitTablesForSection7;

            ReportTable optable1, imtable1;
            ReportTable sourceGeos1 = GenerateSiteProfileTypesAndSources(OverTime.Period, output, out optable1, out imtable1);

            // optable1 and imtable1 are the sources-by-geo and visit-types-by-geo tables returned
            // through the out parameters.
            AddSection7NonSplitChiTest(sourceGeos1, optable1, imtable1, true, TotalFunction.PercentAverage);

            if (AnalyticsFile.HasTimeSplit)
            {
                ReportTable optable2, imtable2;
                ReportTable sourceGeos2 = GenerateSiteProfileTypesAndSources(OverTime.Split, output, out optable2, out imtable2);

                // The difference table is computed on the split table against the period table.
                ReportTable branch1 = sourceGeos2.ComputeDifferenceTable(sourceGeos1);

                branch1.ApplyDifferenceDataCellColors(GetColorFactory());
                AddSlideTable(branch1);

                if (IncludeIntermediateTables)
                {
                    AddSlideTable(sourceGeos1);
                    AddSlideTable(sourceGeos2);
                }

                if (AnalyticsFile.ApplyStatistics)
                {
                    AddSection7ChiSplitTables(optable1, optable2);
                    // The visit-type chi tables are added only when the period visit-type table is
                    // not null.
                    if (imtable1!=null)
                    {
                        AddSection7ChiSplitTables(imtable1, imtable2);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the share of total visits, in percent, for each source and visit type in each
        /// geographic area. The intermediate tables hold raw visit counts with grand totals and are
        /// handed back through the out parameters.
        /// </summary>
        private ReportTable GenerateSiteProfileTypesAndSources(OverTime overtime, bool semiIntermediate, out ReportTable sourceGeos, out ReportTable timerGeos)
        {
            string prefix = GetSection7Prefix(overtime);
            sourceGeos = null;
            timerGeos = null;

            // Unlike GeneratePageViewsGeos, this always uses RestOfMode.NA, so the ROP setting
            // does not change the downloads here.
            RestOfMode cmode = RestOfMode.NA;

            ReportTable src = new ReportTable(prefix + "Sources and Geo(s)");
            sourceGeos = src;

            if (!LoadSheetTable(src))
            {
                src.AddLabelsColumn("Source");
                src.DefaultColumnWidth = "100px";
                src.DefaultDecimalCount = 0;

                sourceGeos = src;

                foreach (QueryMedium qmedium in AnalyticsFile.QueryMediaWithROS)
                {
                    string mediumName = qmedium.UIName;
                    DataRow srcRow = src.Rows.Add();
                    srcRow["Source"] = mediumName;
                    ReportTable[] gsrcs = DownloadGeographicAreasDataForMedium(qmedium, overtime, cmode).ToArray();
                    foreach (ReportTable gsrc in gsrcs)
                    {
                        // The area name is used both as the column name and as its header text.
                        DataColumn srcCol = src.AcquireDataColumn<double>(gsrc.ShortTableName, gsrc.ShortTableName);
                        int srcVisits = gsrc.SumInt("ga:visits");
                        // Each cell holds the summed visits of that source in that area;
                        // DefaultDecimalCount is 0 because these are counts.
                        srcRow[srcCol] = srcVisits;
                    }
                }
                // A grand-total column and row are added after all areas are known, so the totals
                // cover every acquired column.
                src.AddGrandTotalColumn();
                src.AddGrandTotalRow();
            }

            if (semiIntermediate)
            {
                if (IncludeExtraTablesForSection7)
                {
                    AddDelayedIntermediateTable(src.LongTableName, src);
                }
            }

            ReportTable timers = new ReportTable(prefix + "Visit Types and Geo(s)");

            timerGeos = timers;

            if (!LoadSheetTable(timers))
            {
                timers.DefaultColumnWidth = "100px";
                timers.DefaultDecimalCount = 0;

                timers.AddLabelsColumn("Type");
                foreach (QueryBuilder timer in GetTimers())
                {
                    string timerName = timer.Name;
                    DataRow tmrRow = timers.Rows.Add();
                    tmrRow["Type"] = timerName;
                    ReportTable[] gtmrs = DownloadGeographicAreasDataForTimer(timer, overtime, cmode).ToArray();
                    foreach (ReportTable gtmr in gtmrs)
                    {
                        DataColumn tmrCol = timers.AcquireDataColumn<double>(gtmr.ShortTableName, gtmr.ShortTableName);
                        // Visit-type counts are summed as double here, while source counts are
                        // summed with SumInt.
                        double tmrVisits = gtmr.SumDouble("ga:visits");
                        tmrRow[tmrCol] = tmrVisits;
                    }
                }

                timers.AddGrandTotalColumn();
                timers.AddGrandTotalRow();
            }
            if (semiIntermediate)
            {
                if (IncludeExtraTablesForSection7)
                {
                    AddDelayedIntermediateTable(timers.LongTableName, timers);
                }
            }

            ReportTable branch = new ReportTable("Geo(s) - Visit Types and Sources - Percent");
            branch.LongTableName = prefix + branch.TableName;

            if (!LoadSheetTable(branch))
            {
                branch.AddLabelsColumn("X", "");
                branch.DefaultColumnWidth = "100px";
                branch.DefaultDecimalCount = 0;

                branch.AddDataColumns(sourceGeos);

                // Each area column's header is set to its own column name.
                foreach (DataColumn branchcol in branch.DataColumns)
                {
                    branch.ColumnHeaders[branchcol.ColumnName] = branchcol.ColumnName;
                }

                branch.RowSectionHeaders[branch.Rows.Count] = "Sources";

                // Every source cell is divided by this total of the source table's proper cells.
                // For example, 50 visits out of 400 gives 12.5. A total of zero or less leaves
                // every cell at 0.
                double sumsrc0 = sourceGeos.SumProperDouble();

                foreach (QueryMedium qmedium in AnalyticsFile.QueryMediaWithROS)
                {
                    string mediumName = qmedium.UIName;
                    DataRow mediumRow = branch.Rows.Add();
                    mediumRow["X"] = mediumName;
                    IndentLabel(mediumRow, "X");

                    DataRow mediumDataRow = sourceGeos.DataRows.Single(p => p.Field<string>("Source") == mediumName);

                    foreach (DataColumn mediumDataCol in branch.DataColumns)
                    {
                        double mediumvalue = mediumDataRow.Field<double>(mediumDataCol.ColumnName);
                        double mediumpct = 0.0;
                        if (sumsrc0>0.0)
                            mediumpct = mediumvalue/(double)sumsrc0;
                        double mediumpctout = mediumpct*100.0;
                        mediumRow[mediumDataCol.ColumnName] = mediumpctout;
                    }
                }

                branch.RowSectionHeaders[branch.Rows.Count] = "Visit Types";

                // Visit types are scaled by the visit-type table's own total, so each section's
                // percentages sum to 100 within that section.
                double sumsrc1 = timers.SumProperDouble();

                foreach (string timerName in timers.ProperDataRows.Select(p => p[0].ToString()))
                {
                    DataRow timerRow = branch.Rows.Add();
                    timerRow["X"] = timerName;
                    IndentLabel(timerRow, "X");

                    DataRow timerDataRow = timers.DataRows.Single(p => p.Field<string>("Type") == timerName);

                    foreach (DataColumn timerDataCol in branch.DataColumns)
                    {
                        double timervalue = timerDataRow.Field<double>(timerDataCol.ColumnName);
                        double timerpct = 0.0;
                        if (sumsrc1>0.0)
                            timerpct = timervalue/(double)sumsrc1;
                        double timerpctout = timerpct*100.0;
                        timerRow[timerDataCol.ColumnName] = timerpctout;
                    }
                }

                // A grand-total percent column and a grand-total row are added. The row call
                // receives the number of proper source rows.
                branch.AddGrandTotalPercentColumn();
                branch.AddGrandTotalRow(sourceGeos.ProperDataRows.Count());
            }

            // Only the proper data cells are coloured; this table has no Avg column.
            branch.ApplyProperDataCellColors(GetColorFactory());

            if (semiIntermediate)
            {
                AddSlideTable(branch);
            }

            return branch;
        }

        /// <summary>
        /// Runs the outliers section only when the analytics file enables it.
        /// </summary>
        private void AddOutliers()
        {
            if (!AnalyticsFile.IncludeSectionOutliers)
            {
                return;
            }

            DoOutliers();
        }

        /// <summary>
        /// Opens section 1.7 and returns early when CheckNonPagesSplit fails. Without a report
        /// sheet it downloads daily visits for the period and the split. With a report sheet, src
        /// and splsrc stay null and AddOutliers takes its tables from LoadSheetTable.
        /// </summary>
        private void DoOutliers()
        {
            string secname = "1.7 Outliers";
            OpenSectionSlide(secname);

            if (!CheckNonPagesSplit())
            {
                return;
            }

            bool nosheetfile = AnalyticsFile.ReportSheet==null;

            ReportTable src=null, splsrc=null;
            if (nosheetfile)
            {
                // Asks for visits per date, so each row is one day.
                string ps = "dimensions=ga:date&metrics=ga:visits";
                QueryBuilder qb = new QueryBuilder(ps);

                // DownloadTables fills both the period table and the split table; a false result
                // ends the section.
                if (!DownloadTables(qb.ToString(), out src, out splsrc, "Outliers"))
                {
                    return;
                }
                _mOutliers = src;

                // With no days returned, a notice paragraph is written and the section stops
                // before any table is built.
                if (src.DataRows.Count()==0)
                {
                    Writer.AddParagraph("No outlier data available.");
                    return;
                }

                // Sorting by visits, highest first, puts the busiest day in row 0, which is kept
                // as the top outlier date. AddOutliers also relies on this order for its top and
                // bottom slices.
                src.Sort("ga:visits DESC");
                _mTopOutlier = src.Rows[0].Field<string>("ga:date").GetDateTimeValue().Value;
            }

            AddSplitInfo();
            AddDescription(CurrentSection);
            AddExplanation(CurrentSection);

            ReportTable top, bottom;
            string optsuffix = "";
            if(AnalyticsFile.HasSplit)
                optsuffix = "Base";
            // The period tables are delayed only when a split table was downloaded; otherwise they
            // go straight to slides.
            AddOutliers(src, optsuffix, out top, out bottom, splsrc!=null);
            if (UnsupportedReportSheetTable)
            {
                return;
            }
            if (AnalyticsFile.HasSplit)
            {
                // The split table is sorted only when it has columns, since the sort expression
                // names the ga:visits column.
                if (splsrc!=null && splsrc.Columns.Count>0)
                {
                    splsrc.Sort("ga:visits DESC");
                }
                ReportTable stop, sbottom;
                // Split tables are always delayed; only the combined tables below go to slides
                // directly.
                AddOutliers(splsrc, "Split", out stop, out sbottom, true);
                AddCombinedOutliers(top, stop, "Top 10: {0} and Split".Fmt(AnalyticsFile.UIBaseName), null);
                AddCombinedOutliers(bottom, sbottom, "Bottom 10: {0} and Split".Fmt(AnalyticsFile.UIBaseName), null);
                // The delayed intermediate tables are flushed after the two combined tables are
                // added.
                FlushDelayedIntermediateTables();
            }
        }

        /// <summary>
        /// Builds a "Top 10" and a "Bottom 10" table from src. It expects src to be sorted by
        /// visits, highest first. Each table is placed either on a slide or in the delayed
        /// intermediate queue, depending on delay, and is handed back through top and bottom.
        /// </summary>
        private void AddOutliers(ReportTable src, string suffix, out ReportTable top, out ReportTable bottom, bool delay)
        {
            int rowcount = 0;
            top = null;
            bottom = null;

            ReportTable t = new ReportTable("Top 10{0}".Fmt(suffix.LeftSpaceIfNotEmpty()));
            top = t;
            if (!LoadSheetTable(t))
            {
                // rowcount is set only while the top table is being built, and the bottom table
                // reads the same value.
                rowcount = src.DataRows.Count();

                t.DefaultColumnWidth = "50px";
                t.AddRankingColumn();
                t.Columns.Add("Month", typeof(string));
                t.Columns.Add("Day", typeof(int));
                t.Columns.Add("Year", typeof(int));
                t.Columns.Add("Weekday", typeof(string));
                t.Columns.Add("Week", typeof(int));
                t.AddDataColumn<int>("Visits", VisitsLabel, "60px");
                t.ColumnNumberFormats["Year"] = "D";
                t.ColumnAlignments["Weekday"] = TextAlignment.Right;
                t.ColumnHeaderAlignments["Weekday"] = TextAlignment.Right;
                t.ColumnWidths["Weekday"] = "60px";
                t.ColumnWidths["Day"] = "40px";

                t.DataSeries.Add("Visits");

                // Takes at most ten rows; with 4 days of data, the table gets 4 rows.
                for (int i=0; i<System.Math.Min(10, rowcount); i++)
                {
                    DataRow row = src.DataRows.ElementAt(i);
                    DateTime date = row.Field<string>("ga:date").GetDateTimeValue().Value;
                    DataRow newrow = t.Rows.Add();
                    newrow["Ranking"] = i+1;
                    newrow["Year"] = date.Year;
                    newrow["Day"] = date.Day;
                    newrow["Month"] = date.ToString("MMM").ToCap();
                    newrow["Weekday"] = date.ToString("ddd").ToCap();
                    // Week is the day of the year divided by 7 in integer division. For example,
                    // day 10 gives week 1, and days 1 to 6 give week 0.
                    newrow["Week"] = date.DayOfYear/7;
                    newrow["Visits"] = row.Get<int>("ga:visits");
                }
            }

            // When the report sheet table is unsupported, nothing is added and the bottom table is
            // not built.
            if (UnsupportedReportSheetTable)
            {
                return;
            }

            if (delay)
            {
                AddDelayedIntermediateTable(t.LongTableName, t);
            }
            else
            {
                AddSlideTable(t);
            }

            ReportTable b = new ReportTable("Bottom 10{0}".Fmt(suffix.LeftSpaceIfNotEmpty()));
            bottom = b;
            if (!LoadSheetTable(b))
            {
                b.DefaultColumnWidth = "50px";
                b.AddRankingColumn();
                b.Columns.Add("Month", typeof(string));
                b.Columns.Add("Day", typeof(int));
                b.Columns.Add("Year", typeof(int));
                b.Columns.Add("Weekday", typeof(string));
                b.Columns.Add("Week", typeof(int));
                b.AddDataColumn<int>("Visits", VisitsLabel, "60px");
                b.ColumnNumberFormats["Year"] = "D";
                b.ColumnAlignments["Weekday"] = TextAlignment.Right;
                b.ColumnHeaderAlignments["Weekday"] = TextAlignment.Right;
                b.ColumnWidths["Weekday"] = "60px";
                b.ColumnWidths["Day"] = "40px";

                b.DataSeries.Add("Visits");

                // eve is the last row index, so i=0 picks the lowest-visit day. With 30 rows, rows
                // 29 down to 20 are used, and ranking 1 is the quietest day.
                int eve = rowcount-1;
                for (int i=0; i<Math.Min(10, rowcount); i++)
                {
                    DataRow row = src.DataRows.ElementAt(eve-i);
                    DateTime date = row.Field<string>("ga:date").GetDateTimeValue().Value;
                    DataRow newrow = b.Rows.Add();
                    newrow["Ranking"] = i+1;
                    newrow["Year"] = date.Year;
                    newrow["Day"] = date.Day;
                    newrow["Month"] = date.ToString("MMM").ToCap();
                    newrow["Week"] = date.DayOfYear/7;
                    newrow["Weekday"] = date.ToString("ddd").ToCap();
                    newrow["Visits"] = row.Get<int>("ga:visits");
                }
            }
            // The same unsupported-sheet check applies before the bottom table is added.
            if (UnsupportedReportSheetTable)
            {
                return;
            }
            if (delay)
            {
                AddDelayedIntermediateTable(b.LongTableName, b);
            }
            else
            {
                AddSlideTable(b);
            }
        }

        /// <summary>
        /// Merges a period outlier table and a split outlier table into one ranked table. Each
        /// source row goes into its own row, with visits in either the Period or the Split column.
        /// Ranking temporarily holds the visit count so that the descending sort orders rows by
        /// visits, and SetRankingColumn then rewrites it.
        /// </summary>
        private void AddCombinedOutliers(ReportTable period, ReportTable split, string prefix, string suffix)
        {
            ReportTable c = new ReportTable("{0}{1}".Fmt(prefix, suffix.LeftSpaceIfNotEmpty()));
            if (!LoadSheetTable(c))
            {
                c.DefaultColumnWidth = "50px";
                c.AddRankingColumn();
                c.Columns.Add("Month", typeof(string));
                c.Columns.Add("Day", typeof(int));
                c.Columns.Add("Year", typeof(int));
                c.Columns.Add("Weekday", typeof(string));
                c.Columns.Add("Week", typeof(int));
                c.AddDataColumn<int>("Period", ToCount(AnalyticsFile.UIBaseName), "60px");
                c.AddDataColumn<int>("Split", SplitLabel, "60px");
                c.ColumnNumberFormats["Year"] = "D";
                c.ColumnAlignments["Weekday"] = TextAlignment.Right;
                c.ColumnHeaderAlignments["Weekday"] = TextAlignment.Right;
                c.ColumnWidths["Weekday"] = "60px";
                c.ColumnWidths["Day"] = "40px";

                // Every period row is copied. The Split cell of these rows is left unset, and only
                // Period carries the visit count.
                int TOP = period.Rows.Count;
                for (int I=0; I<TOP; I++)
                {
                    DataRow drc = c.Rows.Add();
                    DataRow drperiod = period.DataRows.ElementAt(I);
                    drc["Year"] = drperiod["Year"];
                    drc["Day"] = drperiod["Day"];
                    drc["Month"] = drperiod["Month"];
                    drc["Weekday"] = drperiod["Weekday"];
                    drc["Week"] = drperiod["Week"];
                    drc["Period"] = drperiod["Visits"];
                    drc["Ranking"] = drperiod["Visits"];
                }

                // Split rows are appended the same way, filling only the Split column.
                int BOP = split.Rows.Count;
                for (int I=0; I<BOP; I++)
                {
                    DataRow drc = c.Rows.Add();
                    DataRow drsplit = split.DataRows.ElementAt(I);
                    drc["Year"] = drsplit["Year"];
                    drc["Day"] = drsplit["Day"];
                    drc["Month"] = drsplit["Month"];
                    drc["Weekday"] = drsplit["Weekday"];
                    drc["Week"] = drsplit["Week"];
                    drc["Split"] = drsplit["Visits"];
                    drc["Ranking"] = drsplit["Visits"];
                }

                c.Sort("Ranking DESC");
                c.SetRankingColumn();

                // Only half of the merged rows are output. For example, 10 period rows and 10
                // split rows give 20 rows, of which the first 10 after sorting are shown.
                c.MaxOutputCount = c.Rows.Count/2;
            }

            // The combined table is added even when it was loaded from the sheet.
            AddSlideTable(c, false);
        }

        /// <summary>
        /// Opens section 4.3 when enabled and returns early when CheckROPCategoriesOnly fails.
        /// Bouncing-page data is downloaded only when there is no report sheet, and a failed
        /// download ends the section. The downloaded fields are then passed to
        /// AddStandardPageviews.
        /// </summary>
        private void AddBouncerPages()
        {
            if (!AnalyticsFile.IncludeSectionBouncerPages)
            {
                return;
            }

            string heading = "4.3 Bouncing pages";
            OpenSectionSlide(heading);

            if (!CheckROPCategoriesOnly())
            {
                return;
            }

            AddROPInfoCategoriesOnly();

            bool nosheetfile = AnalyticsFile.ReportSheet==null;
            if (nosheetfile && !DownloadBouncerPagesData())
            {
                return;
            }

            AddStandardPageviews(
                "Bouncing pages",
                _mBouncerPages,
                _mBouncerPagesForSplit,
                _mBouncerPagesAll,
                _mBouncerPagesForSplitAll,
                "ga:pagePath");
        }

        /// <summary>
        /// Lets callers that have no "all" tables pass only the period and split tables; the two
        /// extra tables are passed as null.
        /// </summary>
        protected ReportTable AddStandardPageviews(string heading, ReportTable src, ReportTable srcsplit, string dim)
        {
            return AddStandardPageviews(heading, src, srcsplit, null, null, dim);
        }
    }
}
