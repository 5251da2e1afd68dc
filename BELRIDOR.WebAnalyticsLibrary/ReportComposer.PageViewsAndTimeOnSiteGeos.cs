/*
 * Builds several sections of a web analytics report: time on site and visit shares by visit type
 * and geo across source media, landing pages, pageviews and time on site over time with optional
 * statistics, and per-page sources. Each Add method checks an include flag on AnalyticsFile, opens
 * its section slide, downloads data only when no report sheet is set, and adds tables and charts
 * to the output. Every ReportTable is first offered to LoadSheetTable and is built from downloads
 * only when that returns false. The Generate methods return a combined table and hand back the
 * per-type and per-geo tables through out parameters, so a caller can compare period against split
 * and run chi tests. Downloaded raw data is kept in fields such as _mPageViewsAndTime and the
 * landing page tables, which the Add methods read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using DataTable = System.Data.DataTable;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public partial class ReportComposer : ReportComposerBase<TeldedorWebAnalyticsFile>
    {
        /// <summary>
        /// Builds average minutes on site for each visit type and source medium, then for each geo
        /// and medium, and merges both into one table with a "Visit Types" section and a "Regions"
        /// section. The per-type table and the per-geo table are returned through the out
        /// parameters. When the file has no geos, geoSources stays null and the merged table holds
        /// only the visit type section.
        /// </summary>
        private ReportTable GenerateTimeOnSiteGeos(OverTime overtime, bool semiIntermediate, out ReportTable timerSources, out ReportTable geoSources )
        {
            String prefix = GetSection7Prefix(overtime);
            // Both out parameters are set before any work, so geoSources is still assigned when
            // the geo block is skipped.
            timerSources = geoSources = null;
            String unitMetric = "ga:visits";
            RestOfMode restOfMode = RestOfMode.NA;

            // With ROP excluded, the divisor changes from visits to pageviews, so each cell
            // becomes time per pageview instead of time per visit. The same restOfMode is passed
            // to the timer and geo queries.
            if ( !AnalyticsFile.IncludeROP )
            {
                restOfMode = RestOfMode.ExcludeROP;
                unitMetric = "ga:pageviews";
            }
            
            // Passed as null to both query helpers below.
            String[] geoAr = null;

            // Visits % / Time OnSite --
            var tts = timerSources = new ReportTable(prefix + "Visit Types and Sources");
            
            // A true result means the table was filled from the report sheet, so the columns and
            // downloads below are skipped.
            if ( !LoadSheetTable( tts) )
            {            
                tts.DefaultColumnWidth = "100px";
                tts.DefaultDecimalCount = 1;
                tts.AddLabelsColumn("Type");
                
                // Data columns are keyed by medium Name and titled with UIName. All columns must
                // exist before the fill loop, because cells are written by column name.
                foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
                {
                    tts.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
                }

                // fill    
                foreach (QueryMedium collectorMedium in AnalyticsFile.QueryMediaWithROS)
                {
                    // Each timer query yields one labelled row. The same timer name comes up again
                    // for every medium, and each medium writes only its own column in that row.
                    foreach (QueryBuilder timerQuery in GetTimersPerMedium(collectorMedium, overtime, restOfMode, geoAr))
                    {
                        String name = timerQuery.Name;

                        DataRow r = tts.AcquireLabelRow(name);

                        String title = "{0} - {1}".Fmt(name, collectorMedium.UIName);

                        ReportTable table = DownloadTable(timerQuery.ToString(), title, name, collectorMedium.Name);

                        Double unitsSum = table.SumDouble(unitMetric);
                        Double timeSum = table.SumDouble("ga:timeOnSite");

                        Double result = 0.0;

                        // A zero unit sum gives 0 instead of a division by zero. Example: timeSum
                        // 1200 s over unitsSum 10 gives 120 s, which is stored as 2.0 minutes.
                        if ( unitsSum != 0.0 )
                        {
                            result = (Double)timeSum / (Double)unitsSum;
                        }

                        r[collectorMedium.Name] = (result / 60.0);

                        // The raw sums are kept on the cell under the same metric keys that are
                        // passed to AddAverageColumnAndRow, so averages can be worked out from the
                        // totals and not from the rounded minutes.
                        tts.AcquireCellStyle(collectorMedium.Name, r).Properties[unitMetric] = unitsSum;
                        tts.AcquireCellStyle(collectorMedium.Name, r).Properties["ga:timeOnSite"] = timeSum;

                    }
                }

                AddAverageColumnAndRow(tts, unitMetric, "ga:timeOnSite");
            }
            
            // The per-type table is added as a delayed intermediate table only when the caller
            // asks for it and intermediate tables are enabled.
            if (semiIntermediate && IncludeAllIntermediateTables)
            {
                AddDelayedIntermediateTable(tts.LongTableName, tts);
            }


            // Runs whether or not the table came from the sheet, using the same unit and time
            // metric names.
            GenerateAverageTable(timerSources, prefix + "Visit Types and Sources - Visits/TimeOnSite", unitMetric, "ga:timeOnSite" );

            // Regions % / Time OnSite --
            if (AnalyticsFile.HasGeos)
            {
                var gs = geoSources = new ReportTable(prefix + "Geo(s) and Sources");

                if (!LoadSheetTable(gs))
                {                
                    gs.DefaultColumnWidth = "100px";
                    gs.DefaultDecimalCount = 1;
                    gs.AddLabelsColumn("Area");

                    
                    foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
                    {
                        gs.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
                    }


                    foreach (QueryMedium collectorMedium in AnalyticsFile.QueryMediaWithROS)
                    {

                       // Each returned table is one geographic area. Its ShortTableName becomes
                       // the row label.
                       foreach ( ReportTable location in  DownloadGeographicAreasDataForMedium(collectorMedium, overtime, restOfMode, geoAr ) )
                       {
                        String name = location.ShortTableName;

                        DataRow r = gs.AcquireLabelRow( name );

                        // Holds the sum of unitMetric, which is visits unless ROP is excluded.
                        Double pageViewsSum = location.SumDouble(unitMetric);
                        Double timeSum = location.SumDouble("ga:timeOnSite");
                    
                        Double result = 0.0;

                        if (pageViewsSum != 0.0)
                        {
                            result = (Double)timeSum / (Double)pageViewsSum;
                        }

                        r[collectorMedium.Name] = (result / 60.0);
                        
                        gs.AcquireCellStyle(collectorMedium.Name, r).Properties[unitMetric] = pageViewsSum;
                        gs.AcquireCellStyle(collectorMedium.Name, r).Properties["ga:timeOnSite"] = timeSum;
                       }
                    
                    }

                    AddAverageColumnAndRow(gs, unitMetric, "ga:timeOnSite");
                }
                
                if (semiIntermediate && IncludeAllIntermediateTables)
                {
                    AddDelayedIntermediateTable(gs.LongTableName, gs);
                }
            }

            // Only LongTableName carries the period or split prefix. TableName stays fixed.
            ReportTable table11 = new ReportTable("Time - Sources/Visit types and Geo(s)");

            table11.LongTableName = prefix + table11.TableName;

            
            if( !LoadSheetTable(table11) )
            {


            // All of this construction sits inside the LoadSheetTable branch, which closes after
            // the footer rows are copied.
            table11.AddLabelsColumn("X", "");
            table11.DefaultColumnWidth = "100px";
            table11.DefaultDecimalCount = 1;

            foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
            {
                table11.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
            }

            // Copies the "Avg" column definition from the per-type table, so the "Avg" values can
            // be copied over row by row below.
            table11.AddColumnDefinitionFrom( timerSources, "Avg" );

            // The header key is the current row count, so the header sits above the first row
            // added next. It is 0 here, and for the regions header it is the number of visit type
            // rows.
            table11.RowSectionHeaders[ table11.Rows.Count ] = "Visit Types";

            // Only ProperDataRows are copied. The footer rows are taken from the same table
            // afterwards with AddFooterRowsFrom.
            foreach( DataRow y in timerSources.ProperDataRows )
            {
                // Column 0 is the label column, which holds the visit type name.
                String name = y.Field<String>(0);

                DataRow x = table11.Rows.Add();
                x["X"] = name;
                IndentLabel( x, "X" );

                foreach( QueryMedium qm in AnalyticsFile.QueryMediaWithROS )
                {
                                        
                    x[qm.Name] = y[qm.Name];
                }

                x["Avg"] = y["Avg"];

            }
            
            if( AnalyticsFile.HasGeos )
            {
                table11.RowSectionHeaders[ table11.Rows.Count ] = "Regions";

                // geoSources is non-null here, because it was created in the same call under the
                // same HasGeos check.
                foreach (DataRow y in geoSources.ProperDataRows)
                {

                    String name = y.Field<String>(0);

                    DataRow x = table11.Rows.Add();
                    x["X"] = name;
                    IndentLabel(x, "X");

                    foreach (QueryMedium qm in AnalyticsFile.QueryMediaWithROS)
                    {

                        x[qm.Name] = y[qm.Name];
                    }


                    x["Avg"] = y["Avg"];




                }
            }


            table11.AddFooterRowsFrom(timerSources);

            }// loadsheet

            // Colours are applied outside the sheet branch, so loaded tables get them too. The
            // second call colours the "Avg" column separately.
            table11.ApplyProperDataCellColors(GetColorFactory());
            table11.ApplyProperDataCellColors(GetColorFactory(), "Avg");

            if (semiIntermediate)
            {
                AddSlideTable(table11);
            }

            return table11;
        }

        /// <summary>
        /// Runs the hours-of-the-day section under section number "1.4" when it is enabled.
        /// </summary>
        private void AddHoursOfTheDay()
        {
            if( !AnalyticsFile.IncludeSectionHoursOfTheDay )
            { 
              return;
            }

            AddHoursOfTheDay("1.4");
        }

        /// <summary>
        /// Adds section 4.4. It stops after opening the slide if CheckROPCategoriesOnly fails, or
        /// if a required download returns no landing page table.
        /// </summary>
        void AddLandingPages()
        {
            if (!AnalyticsFile.IncludeSectionLandingPages)
            {
                return;
            }

            String title = "4.4 Landing pages";

            OpenSectionSlide( title );

            if( !CheckROPCategoriesOnly() )
            {
                return;
            }

            AddROPInfoCategoriesOnly();

            // With a report sheet loaded nothing is downloaded, and the landing page fields are
            // passed on as they are.
            Boolean doDownload = AnalyticsFile.ReportSheet == null;

            if( doDownload && !DownloadLandingPagesData() )
            {
                return;
            }

            AddStandardPageviews("Landing pages", _mLandingPages, _mLandingPagesForSplit, _mLandingPagesAll, _mLandingPagesForSplitAll, "ga:landingPagePath");
        }

        /// <summary>
        /// Downloads landing page paths with page titles ranked by pageviews, excluding bouncers
        /// and applying the observation limit and the minimum pageviews filter. A second query with
        /// no dimensions fetches overall totals under the same bouncer and pageview filters, for
        /// page title percentages. Each DownloadTables call fills a table and a split table.
        /// Success depends only on the first landing page table being non-null.
        /// </summary>
        Boolean DownloadLandingPagesData()
        {
            String mt = "dimensions=ga:landingPagePath,ga:pageTitle&metrics=ga:pageviews";

            QueryBuilder q = new QueryBuilder(mt);

            q.SetBouncers(FilterType.Exclude);

            q.SetMaxNumberOfObservations("ga:pageviews", AnalyticsFile.NumberOfObservations);
            q.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            ReportTable table1, table2;

            DownloadTables(q.ToString(), out table1, out table2, "Landing pages");

            _mLandingPages = table1;
            _mLandingPagesForSplit = table2;

            // grand totals for page title percentages
            QueryBuilder qc = new QueryBuilder("");

            qc.SetMetrics(new String[] { "ga:pageviews" });
            qc.SetBouncers(FilterType.Exclude);
            qc.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);

            DownloadTables(qc.ToString(), out _mLandingPagesAll, out _mLandingPagesForSplitAll, "Landing pages - Totals");

            return _mLandingPages != null;

        }
        
        /// <summary>
        /// Runs the cities section under section number "3.5".
        /// </summary>
        void AddCities()
        {
            AddCities("3.5");
        }

        /// <summary>
        /// Adds section 4.1: one row per time interval, with pageviews, unique pageviews and
        /// minutes per visit plus the raw counts. A chart of the three ratios follows, then the
        /// table itself. When statistics are on, a normalized visits series, t-tests and a
        /// correlation table are added too. It returns early if the download fails or the report
        /// sheet table is unsupported.
        /// </summary>
        void AddPageViewsAndTime()
        {
            if (!AnalyticsFile.IncludeSectionPageViewsAndTime)
            {
                return;
            }

            OpenSectionSlide("4.1 Pageviews and time on site over time");

            AddSelectInfo();

            Boolean doDownload = AnalyticsFile.ReportSheet == null;

            if (doDownload && !DownloadPageViewsAndTimeData())
            {
                return;
            }

            // _mTimeRangeIntervals is only read here, and it drives one row per interval when the
            // table is built.
            List<String> times = _mTimeRangeIntervals;
            ReportTable pageViewsAndTime = _mPageViewsAndTime;
            
            var table1 = new ReportTable("Pageviews and time on site over time");
            
            if( !LoadSheetTable(table1) )
            {
                table1.DefaultColumnWidth = "75px";
                table1.DefaultDecimalCount = 0;
                table1.UseNonbreakingOutputColumnTitles = true;

                table1.AddIndexColumn();

                table1.AddLabelsColumn<String>("Time", AnalyticsFile.UIGranularity, "60px");
                table1.AddDataColumn<Double>("TotalPageviews", "Pageviews", "75px");
                table1.AddDataColumn<Double>("UniquePageviewsPerVisit", "U Pageviews", "75px");

                table1.AddDataColumn<Double>("MinutesOnSite", "Minutes", "75px");

                // The three per-visit ratio columns use Sum as their total function, and
                // AddGrandTotalRow later labels the total row as "Avg/" plus the total caption.
                table1.ColumnTotalFunctions["TotalPageviews"] = TotalFunction.Sum;
                table1.ColumnTotalFunctions["UniquePageviewsPerVisit"] = TotalFunction.Sum;
                table1.ColumnTotalFunctions["MinutesOnSite"] = TotalFunction.Sum;

                // The raw count columns are titled with ToCount, and their per-interval sums feed
                // the ratios.
                table1.AddDataColumn<Int32>("Pageviews", ToCount("Pageviews"));
                table1.AddDataColumn<Int32>("UniquePageviews", ToCount("U Pageviews"), "auto");
                table1.AddDataColumn<Double>("TimeOnSite", ToCount("Time"), "100px");
                table1.AddDataColumn<Int32>("Visits", ToCount("Visits"), "75px");

                // cosmetics
                table1.ColumnDecimalCounts["TotalPageviews"] = 1;
                table1.ColumnDecimalCounts["UniquePageviewsPerVisit"] = 1;
                table1.ColumnDecimalCounts["MinutesOnSite"] = 1;


                if ( AnalyticsFile.ApplyStatistics )
                {
                    // The column key "NormVisists" is used with this exact spelling throughout the
                    // method and must stay the same everywhere.
                    table1.AddDataColumn<Double>("NormVisists", "Visits(n)", "75px");
                    table1.ColumnDecimalCounts["NormVisists"] = 1;
                    table1.ColumnTotalFunctions["NormVisists"] = TotalFunction.Sum;
                }


                foreach (var time in times)
                {
                    DataRow r = table1.Rows.Add();

                    r["Time"] = time;

                    // Each sum enumerates GetRows again and keeps only the rows that MatchesTime
                    // assigns to this interval, so the raw table is scanned four times per
                    // interval.
                    r["Pageviews"] = GetRows(pageViewsAndTime).Where( p => MatchesTime(p, time) ).Sum(p => p.Get<Int32>("ga:pageviews"));
                    r["TimeOnSite"] = GetRows(pageViewsAndTime).Where( p => MatchesTime(p, time) ).Sum(p => p.Get<Double>("ga:timeOnSite"));
                    r["Visits"] = GetRows(pageViewsAndTime).Where( p => MatchesTime(p, time) ).Sum(p => p.Get<Int32>("ga:visits"));
                    r["UniquePageviews"] = GetRows(pageViewsAndTime).Where( p => MatchesTime(p, time) ).Sum(p => p.Get<Int32>("ga:uniquePageviews"));

                    // Per-visit ratios come through SafeDivide. Example: 300 pageviews over 100
                    // visits gives 3.0, and 12000 s of time on site over 100 visits gives 120 s,
                    // stored as 2.0 minutes.
                    r["TotalPageviews"] = r.SafeDivide("Pageviews", "Visits");
                    r["UniquePageviewsPerVisit"] = r.SafeDivide("UniquePageviews", "Visits");
                    r["MinutesOnSite"] = r.SafeDivide("TimeOnSite", "Visits")/60.0;
                }

                // Created empty on every build so the chart code can read it. It gets
                // "NormVisists" only when statistics are applied.
                table1.AlternateDataSeries = new StringList();

                if (AnalyticsFile.ApplyStatistics )
                {
                    table1.SetNormalizedColumn( "Visits", "NormVisists" );
                    table1.AlternateDataSeries.Add("NormVisists");
                }

                table1.AddGrandTotalRow("Avg/{0}".Fmt(ToCount("Total")));
            }// load sheet

            PrepareChartLabels(table1);

            // PrepareChartLabels still runs on an unsupported sheet table before the method
            // returns.
            if (UnsupportedReportSheetTable)
            {
                return;
            }

            // Column widths are set again only for tables loaded from a report sheet.
            if (AnalyticsFile.ReportSheet != null)
            {
                table1.ColumnWidths["Ranking"] = "40px";
                table1.ColumnWidths["TimeOnSite"] = "100px";
            }


            // do a chart
            var sl = new StringList();

            // The three per-visit ratios share the primary axis.
            sl.Add("TotalPageviews");
            sl.Add("UniquePageviewsPerVisit");
            sl.Add("MinutesOnSite");

            var chart = new CustomChart();

            chart.Type = CustomChart.ChartType.Standard;
            chart.LabelsColumn = table1.LabelsColumn;
            chart.DataAxisTitle = "Average Pages/Minutes";
            chart.LabelAxisTitle = AnalyticsFile.UIGranularity;
            chart.DataAxisMinimum = 0;
            var max1 = table1.MaxProperDouble(sl);

            // The primary axis maximum is the largest ratio cut to an integer, plus 2. Example: a
            // maximum of 4.7 gives 6.
            chart.DataAxisMaximum = (Int32)max1 + 2;

            chart.Width = ChartWidth;
            chart.Height = ChartHeight;



            // The secondary axis starts with the primary maximum and takes its own value only when
            // normalized visits go above 5. Example: 12.3 gives 14, while 3.0 keeps the primary
            // maximum.
            if ( AnalyticsFile.ApplyStatistics )
            {
                // normvisits
                Double max2 = table1.MaxProperDouble(table1.AlternateDataSeries);

                chart.DataAxis2Title = "Normalized Visits";
                chart.DataAxis2Minimum = 0;
                chart.DataAxis2Maximum = chart.DataAxisMaximum;

                MarkStatisticsValue( chart, "NormVisists" );


                if (max2 > 5)
                {
                    chart.DataAxis2Maximum = (Int32)max2 + 2;
                }

                chart.Series2 = table1.AlternateDataSeries;
            }
            
            chart.SerieTitles = table1.DataSerieTitles;

            chart.Series = sl;
            chart.MaxDataCount = table1.ProperDataRows.Count();

            chart.DataTable = table1;
            AddChart(chart);

            // With statistics the table goes on the slide. Otherwise it is passed to
            // AddIntermediateTable with 2.
            if (AnalyticsFile.ApplyStatistics)
            {
                AddSlideTable(table1);
            }
            else
            {
                AddIntermediateTable(2, table1);
            }

            if (AnalyticsFile.ApplyStatistics)
            {
                // ttests

                String ddSize = "100px";

                // The t-test table is filled from the raw rows, one AddTTest call per metric, and
                // then FinalizeTTest runs. All of this is skipped when the table loads from the
                // sheet.
                var tt = CreateTTestTable(table1);

                if( !LoadSheetTable(tt) )
                { 
                    AddTTest(GetRows(pageViewsAndTime), "ga:pageviews",  tt, "TTestPageviews", ToTTest("Pageviews"), ddSize);
                    AddTTest(GetRows(pageViewsAndTime), "ga:uniquePageviews", tt, "TTestUniquePageviews",  ToTTest("U Pageviews"),  ddSize);
                    AddTTest(GetRows(pageViewsAndTime), "ga:timeOnSite",  tt, "TTestTimeOnSite", ToTTest("Time"), ddSize);
                    AddTTest(GetRows(pageViewsAndTime), "ga:visits", tt, "TTestVisits",  ToTTest("Visits"),  ddSize);

                    FinalizeTTest(tt);
                }

                AddSlideTable(tt);

                // Correlates the four raw count columns of the interval table.
                var t = CreateCorrelationTable(table1, "Pageviews", "UniquePageviews", "TimeOnSite", "Visits");

                t.DefaultColumnWidth = "100px";
                t.ColumnWidths.Clear();

                AddSlideTable(t);
            }

            // Runs whether or not statistics are applied.
            OutputEstimatedData(pageViewsAndTime);
        }

        /// <summary>
        /// Fills _mPageViewsAndTime once. It returns true at once when that field is already set,
        /// so repeat calls do not download again.
        /// </summary>
        private Boolean DownloadPageViewsAndTimeData()
        {
            if (_mPageViewsAndTime != null)
            {
                return true;
            }

            String metrics = "metrics=ga:pageviews,ga:timeOnSite,ga:visits,ga:uniquePageviews";
            QueryBuilder q = GetRawQueryWithTotalDates(metrics);

            AddTimeDimensions(q);
            AddTimeDimensionsForStatistics(q);

            // Restricts the query to categories and applies the minimum pageviews filter before
            // the debug dimensions are added.
            SetRestOfFilters(q, PageFilterMode.CategoriesOnly);
            q.SetMinPageviewsFilter(AnalyticsFile.MinPageviews);


            // populate it
            AddDebugDimensions(q); 
            try
            {
                // Pageviews, time on site and visits come in one download, and unique pageviews in
                // a second download with the same query and other metrics. AddColumnAndData then
                // puts the unique pageviews column into the first table.
                q.SetMetrics( "ga:pageviews", "ga:timeOnSite", "ga:visits" );

                ReportTable t = DataFeed.DownloadDataTable(q.ToString(), "Pageviews and time", null);
                t.TableName = "Pageviews and time";
                q.SetMetrics( "ga:uniquePageviews" );

                ReportTable t2 = DataFeed.DownloadDataTable(q.ToString(), "Unique Pageviews", null);

                t.AddColumnAndData(t2, "ga:uniquePageviews");
                _mPageViewsAndTime = t;
                // The merged table is also recorded in _mRawTables.
                _mRawTables.Add(t);
            }
            catch (Exception e)
            {
                // Any failure in either download is recorded against "Pageviews and time" and the
                // method returns false. _mPageViewsAndTime stays unset in that case, so a later
                // call tries again.
                AddDownloadException("Pageviews and time", q, e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds section 7.2. The period table is always built and chi-tested. When the file has a
        /// time split, the split table is built too, a difference table is shown, and with
        /// statistics applied the base and split per-type tables, and per-geo tables where geos
        /// exist, are compared.
        /// </summary>
        void AddSiteProfileTypesAndRegions()
        {
            if (!AnalyticsFile.IncludeSectionSiteProfileTypesAndRegions)
            {
                return;
            }

            OpenSectionSlide("7.2 Visits - Sources/Visit types and Geo(s)");

            Boolean output = OutputBaseAndSplitTablesForSection7;

            ReportTable b1 = null;
            ReportTable b2 = null;

            ReportTable tB = GenerateSiteProfileTypesAndRegions(OverTime.Period, output, out b1, out b2);

            AddSection7NonSplitChiTest(tB, b1, b2, true, TotalFunction.None);

            if (AnalyticsFile.HasTimeSplit)
            {
                ReportTable a1 = null;
                ReportTable a2 = null;

                ReportTable tA = GenerateSiteProfileTypesAndRegions(OverTime.Split, output, out a1, out a2);

                // The difference is computed from the split table against the period table and
                // coloured as a difference.
                ReportTable tAB = tA.ComputeDifferenceTable(tB);

                tAB.ApplyDifferenceDataCellColors(GetColorFactory());

                AddSlideTable(tAB);

                if (IncludeIntermediateTables)
                {
                    AddSlideTable(tB);
                    AddSlideTable(tA);
                }

                if (AnalyticsFile.ApplyStatistics)
                {
                    AddSection7ChiSplitTables(b1, a1);

                    // b2 is null when the file has no geos, so there is no geo comparison then.
                    if (b2 != null)
                    {
                        AddSection7ChiSplitTables(b2, a2);
                    }
                }
            }
        }

        /// <summary>
        /// Counts visits for each visit type and medium, and for each geo and medium, then turns
        /// both into percentages in one table. Each section is divided by its own grand sum of the
        /// raw table's proper cells. The raw tables are returned through the out parameters, and
        /// geoSources stays null without geos.
        /// </summary>
        private ReportTable GenerateSiteProfileTypesAndRegions(OverTime overtime, Boolean semiIntermediate, out ReportTable timerSources, out ReportTable geoSources)
        {
            String name = GetSection7Prefix(overtime);
            timerSources = geoSources = null;
            RestOfMode restOfMode = RestOfMode.NA;

            // Visit Types -------------------------- 
            var tab1 = timerSources = new ReportTable(name + "Visit Types and Sources");
            
            if( !LoadSheetTable(tab1) )
            {
                tab1.DefaultColumnWidth = VisitTypesColumnWidth;
                tab1.DefaultDecimalCount = 0;
                tab1.AddLabelsColumn("Type");

                foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
                {
                    tab1.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
                }

                foreach (QueryMedium collectorMedium in AnalyticsFile.QueryMediaWithROS)
                {
                    // Uses RestOfMode.NA and no geo argument, unlike the time on site version.
                    foreach (QueryBuilder timerQuery in GetTimersPerMedium(collectorMedium, overtime, RestOfMode.NA))
                    {
                        String tname = timerQuery.Name;
        
                        DataRow r = tab1.AcquireLabelRow(tname);

                        var title = "{0} - {1}".Fmt(tname, collectorMedium );
                    
                        ReportTable table = DownloadTable(timerQuery.ToString(), title, tname, collectorMedium.Name);

                        // An integer visit sum goes into a double column, which the Field<Double>
                        // reads below rely on.
                        r[collectorMedium.Name] = table.SumInt("ga:visits");
                    }
                }

                // The grand total column and row are added inside the sheet branch, so they exist
                // only on freshly built tables.
                tab1.AddGrandTotalColumn();
                tab1.AddGrandTotalRow();
            }// load sheet

            // Delayed intermediate
            if (semiIntermediate && IncludeExtraTablesForSection7)
            {
                AddDelayedIntermediateTable(tab1.LongTableName, tab1);
            }

            #region Geo ----------------------
            // Geo --------------------------
            ReportTable tab2;

            if (AnalyticsFile.HasGeos)
            {
                tab2 = geoSources = new ReportTable(name + "Geo(s) and Sources");
                
                if( !LoadSheetTable(tab2) )
                { 
                    tab2.DefaultColumnWidth = VisitTypesColumnWidth;
                    tab2.DefaultDecimalCount = 0;
                    tab2.AddLabelsColumn("Area");

                    foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
                    {
                        tab2.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
                    }

                    foreach (QueryMedium collectorMedium in AnalyticsFile.QueryMediaWithROS)
                    {
                        foreach ( ReportTable location in  DownloadGeographicAreasDataForMedium(collectorMedium, overtime, restOfMode ) )
                        {
                            String gname = location.ShortTableName;

                            DataRow r = tab2.AcquireLabelRow( gname );

                            r[collectorMedium.Name] = location.SumDouble("ga:visits" );
                        }
                    }

                    tab2.AddGrandTotalColumn();
                    tab2.AddGrandTotalRow();
                }// load sheet

                // Delayed intermediate
                if (semiIntermediate && IncludeExtraTablesForSection7)
                {
                    AddDelayedIntermediateTable(tab2.LongTableName, tab2);
                }
            }

            #endregion

            var table1 = new ReportTable("Sources - Visit Types and Geo(s) - Percent");
            
            table1.LongTableName = name + table1.TableName;

            if( !LoadSheetTable(table1 ) )
            { 
                table1.AddLabelsColumn("X", "");

                table1.DefaultColumnWidth = VisitTypesColumnWidth;
                table1.DefaultDecimalCount = 0;

                foreach (QueryMedium collectorsMedium in AnalyticsFile.QueryMediaWithROS)
                {
                    table1.AddDataColumn<double>(collectorsMedium.Name, collectorsMedium.UIName);
                }

                // One denominator for the whole visit type section, so each cell is a share of all
                // visits in that section and not of its row or column. Example: 250 visits out of
                // 2000 gives 12.5.
                Double sum1 = timerSources.SumProperDouble();

                table1.RowSectionHeaders[table1.Rows.Count] = "Visit Types";

                foreach (DataRow dr1 in timerSources.ProperDataRows)
                {
                    String c1Value = dr1.Field<String>(0);
                    DataRow dr2 = table1.Rows.Add();
                    dr2["X"] = c1Value;

                    IndentLabel(dr2, "X");

                    foreach (QueryMedium qm in AnalyticsFile.QueryMediaWithROS)
                    {
                        Double vv = dr1.Field<Double>( qm.Name );
                        Double vvb = 0.0;

                        // When the section sum is zero or negative, every cell becomes 0 instead
                        // of a division by zero.
                        if (sum1 > 0)
                        {
                            vvb = (Double)vv / (Double)sum1;
                        }

                        Double vvc = vvb * 100;


                        dr2[qm.Name] = vvc;
                    }


                }


                if (AnalyticsFile.HasGeos)
                {
                    // The header key is the number of visit type rows already added, so the geo
                    // header sits above the first geo row.
                    table1.RowSectionHeaders[table1.Rows.Count] = "Geo(s)";

                    Double sum2 = geoSources.SumProperDouble();
                    
                    foreach (DataRow dr1 in geoSources.ProperDataRows)
                    {
                        String c1Value = dr1.Field<String>(0);
                        DataRow dr2 = table1.Rows.Add();
                        dr2["X"] = c1Value;


                        IndentLabel( dr2, "X" );


                        foreach (QueryMedium qm in AnalyticsFile.QueryMediaWithROS)
                        {
                            Double vv = dr1.Field<Double>(qm.Name);
                            Double vvb = 0.0;

                            if (sum2 > 0)
                            {
                                vvb = (Double)vv / (Double)sum2;
                            }

                            Double vvc = vvb * 100;

                            dr2[qm.Name] = vvc;
                        }


                    }


                }

                // The percent total column and a total row are added, with the number of visit
                // type rows passed to AddGrandTotalRow.
                table1.AddGrandTotalPercentColumn();
                table1.AddGrandTotalRow( timerSources.ProperDataRows.Count() );
            }// load sheet

            table1.ApplyProperDataCellColors(GetColorFactory());

                // The percentage table goes on the slide only when the caller asks for it, but it
                // is always returned.
                if (semiIntermediate)
                {
                    AddSlideTable(table1);
                }

                return table1;
        }
        
        /// <summary>
        /// Adds section 5.3 with one numbered subsection for each selected page or category. For
        /// each one it downloads pageviews and visits by medium over the period and split, filtered
        /// to that path, and hands them to AddVistors. With a report sheet loaded, data stays null.
        /// </summary>
        void AddSourcesAndCategoriesPerPage()
        {
            if( !AnalyticsFile.IncludeSectionSourcesAndCategoriesPerPage )
            {
                return;
            }

            OpenSectionSlide("5.3 Selected page(s) and sources");

            if( !CheckSelectedPagesOrCategories() )
            {
                return;
            }

            Boolean doDownload = AnalyticsFile.ReportSheet == null;
            // adder numbers the subsections from 1, and currentAdder counts the ones already
            // written, so every page after the first continues the slide.
            Int32 adder = 1;
			Int32 currentAdder = 0;

			String column1 = "ga:pageviews";
			String column2 = "ga:visits";

            foreach (QueryPath s in AnalyticsFile.PagesAndCategories)
            {
                // The description and explanation flags are cleared for each page before its
                // subsection heading is added.
                HasSectionDescription = false;
                HasSectionExplanation = false;

                if (currentAdder > 0)
                {
                    Writer.ContinueSlide();
                }

                AddSection3("5.3.{0} {1}".Fmt(adder, s.ToLinkString()));

                Writer.SetSubTitle();
                currentAdder++;

                ReportTable data = null;

                if (doDownload)
                {
                    QueryBuilder q = GetRawQueryWithTotalDates("");
                    SetOverTime(q, OverTime.PeriodAndSplitOverTime );
                    q.SetQueryPathFilter(s);
                    q.AddDimension("ga:medium");
                    q.SetMetrics(column1, column2 );

                    data = DownloadTable(q.ToString(), "Page - Sources and categories: {0}".Fmt(s.ToString()), s.ToString(), null);
                }


                // Example: with adder 2, the prefix is "5.3.2" and the suffix is " - " followed by
                // the path text.
                String the63prefix =  "5.3.{0}".Fmt(adder );
                String the63suffix =  " - {0}".Fmt(s.ToString());

                adder++;
                

                AddVistors(the63prefix, the63suffix, data, null, column1, column2);
            }
        }
    }
}
