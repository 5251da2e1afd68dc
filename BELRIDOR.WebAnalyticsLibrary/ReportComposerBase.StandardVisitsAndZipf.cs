/*
 * Builds two kinds of report content. One is per-geography tables: one download per continent,
 * country, region and city, plus an optional rest-of-the-world query. The other is distribution
 * tables of visits by a single integer dimension, with a chart. DownloadGeographicAreasDataFor and
 * GetGeos walk the same five geographic groups in the same order. AddStandardsVisits either
 * delegates to AddStandardsVisitsPerTimer or downloads main and split visit counts itself and
 * turns them into percentage columns. AddStandardVisitsZipf fits a curve to a table's first rows
 * with MinDistance, ComputeZipf and PL, and keeps the results per section in _mZipTables, which
 * AddStandardsVisits reads on its no-split path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using System.Data;
using System.Data.Odbc;
namespace BELRIDOR.WebAnalyticsLibrary 
{
    public abstract partial class ReportComposerBase<T> : 
	    BELRIDOR.FoundationLibrary.DisposableController,
        BELRIDOR.FoundationLibrary.IVariableSource,
        IReportComposer
        where T : WebAnalyticsFile
    {
        /// <summary>
        /// Returns every table downloaded for the geographic groups, in the order continents,
        /// countries, regions, cities, then rest of the world. A non-null optionalPath narrows each
        /// query to that path and prefixes each description with it. An empty group list just
        /// contributes no tables.
        /// </summary>
        protected BELRIDOR.ChartLibrary.ReportTableSet DownloadGeographicAreasDataFor(QueryPath optionalPath, OverTime overtime, params string[] metrics)
        {
            BELRIDOR.ChartLibrary.ReportTableSet tables = new BELRIDOR.ChartLibrary.ReportTableSet();
            string prefix = "";
            // For example, a path whose text is "/shop" gives descriptions such as "/shop - "
            // followed by the geographic filter text.
            if (optionalPath != null) prefix = optionalPath.ToString() + " - ";

            // when a specific query path has been selected then we want to see site continent, country, region, and city for that path
            // otherwise we are only interested in the main geographic areas
            PageFilterMode pageFilterMode = PageFilterMode.CategoriesOnly;
            // With no path only category pages are kept; with a path the page filter is switched
            // off so the selected path itself is reported.
            if (optionalPath != null) pageFilterMode = PageFilterMode.NA;


            // continents
            foreach (string item in AnalyticsFile.Continents)
            {
                // Every iteration builds a fresh query from the file, so the metrics, path filter
                // and time settings set below never carry over between areas.
                QueryBuilder qry = AnalyticsFile.GetContinentQuery(item);

                qry.SetMetrics(metrics);
                if (optionalPath != null)
                    qry.SetQueryPathFilter(optionalPath);

                SetOverTime(qry, overtime);

                string table_desc_uit = prefix + qry.Filters.ToUIGeographicString();

                BELRIDOR.ChartLibrary.ReportTable table = null;
                BELRIDOR.ChartLibrary.ReportTable split_table = null;

                // Either output may come back null, so each one is added only when present; the
                // short name and source tag identify the area and its level for later lookup.
                DownloadTables(SplitMethod.NoSplit, pageFilterMode, qry.ToString(), out table, out split_table, table_desc_uit);
                if (table != null)
                {
                    tables.Add(table);
                    table.ShortTableName = item;
                    // The tag records which geographic level produced the table, here the
                    // continent level.
                    table.SourceTag = "ga:continent";
                }
                if (split_table != null)
                {
                    tables.Add(split_table);
                    split_table.ShortTableName = item + " (Split)";
                    split_table.SourceTag = "ga:continent";
                }

            }

            // countries
            foreach (string country in AnalyticsFile.Countries)
            {
                QueryBuilder country_qry = AnalyticsFile.GetCountryQuery(country);

                country_qry.SetMetrics(metrics);
                if (optionalPath != null)
                    country_qry.SetQueryPathFilter(optionalPath);

                SetOverTime(country_qry, overtime);

                string table_desc_uit = prefix + country_qry.Filters.ToUIGeographicString();

                BELRIDOR.ChartLibrary.ReportTable table;
                BELRIDOR.ChartLibrary.ReportTable split_table;

                DownloadTables(SplitMethod.NoSplit, pageFilterMode, country_qry.ToString(), out table, out split_table, table_desc_uit);
                if (table != null)
                {
                    tables.Add(table);
                    table.ShortTableName = country;
                    table.SourceTag = "ga:country";
                }
                if (split_table != null)
                {
                    tables.Add(split_table);
                    split_table.ShortTableName = country + " (Split)";
                    split_table.SourceTag = "ga:country";
                }

            }

            // regions
            foreach (string region in AnalyticsFile.Regions)
            {
                QueryBuilder region_qry = AnalyticsFile.GetRegionQuery(region);

                region_qry.SetMetrics(metrics);
                if (optionalPath != null)
                    region_qry.SetQueryPathFilter(optionalPath);

                SetOverTime(region_qry, overtime);

                string table_desc_uit = prefix + region_qry.Filters.ToUIGeographicString();

                BELRIDOR.ChartLibrary.ReportTable table;
                BELRIDOR.ChartLibrary.ReportTable split_table;

                DownloadTables(SplitMethod.NoSplit, pageFilterMode, region_qry.ToString(), out table, out split_table, table_desc_uit);
                if (table != null)
                {
                    tables.Add(table);
                    table.ShortTableName = region;
                    table.SourceTag = "ga:region";
                }
                if (split_table != null)
                {
                    tables.Add(split_table);
                    split_table.ShortTableName = region + " (Split)";
                    split_table.SourceTag = "ga:region";
                }

            }

            // cities
            foreach (string city in AnalyticsFile.Cities)
            {
                QueryBuilder city_qry = AnalyticsFile.GetCityQuery(city);

                city_qry.SetMetrics(metrics);
                if (optionalPath != null)
                    city_qry.SetQueryPathFilter(optionalPath);

                SetOverTime(city_qry, overtime);

                string table_desc_uit = prefix + city_qry.Filters.ToUIGeographicString();

                BELRIDOR.ChartLibrary.ReportTable table;
                BELRIDOR.ChartLibrary.ReportTable split_table;

                DownloadTables(SplitMethod.NoSplit, pageFilterMode, city_qry.ToString(), out table, out split_table, table_desc_uit);
                if (table != null)
                {
                    tables.Add(table);
                    table.ShortTableName = city;
                    table.SourceTag = "ga:city";
                }
                if (split_table != null)
                {
                    tables.Add(split_table);
                    split_table.ShortTableName = city + " (Split)";
                    split_table.SourceTag = "ga:city";
                }
            }
            // The rest-of-the-world query has no per-item name, so the fixed text "ROW" serves as
            // description suffix, short name and source tag.
            if (AnalyticsFile.IncludeROW)
            {
                QueryBuilder city_qry_ROW = AnalyticsFile.GetRestOfTheWorldQuery();

                city_qry_ROW.SetMetrics(metrics);
                if (optionalPath != null)
                    city_qry_ROW.SetQueryPathFilter(optionalPath);

                SetOverTime(city_qry_ROW, overtime);

                string table_desc_uit = prefix + "ROW";

                BELRIDOR.ChartLibrary.ReportTable table;
                BELRIDOR.ChartLibrary.ReportTable split_table;

                DownloadTables(SplitMethod.NoSplit, pageFilterMode, city_qry_ROW.ToString(), out table, out split_table, table_desc_uit);
                if (table != null)
                {
                    tables.Add(table);
                    table.ShortTableName = "ROW";
                    table.SourceTag = "ROW";
                }
                if (split_table != null)
                {
                    tables.Add(split_table);
                    // The split short name here is "ROW Split", without the parentheses the other
                    // groups use, so lookups by name must match it exactly.
                    split_table.ShortTableName = "ROW Split";
                    split_table.SourceTag = "ROW";
                }
            }
            return tables;
        }

        /// <summary>
        /// Lazily yields the bare geographic queries in the same order as
        /// DownloadGeographicAreasDataFor. No metrics, path filter or time range are set, so the
        /// caller must configure each query before use.
        /// </summary>
        protected IEnumerable<QueryBuilder> GetGeos()
        {
            foreach (string item in AnalyticsFile.Continents)
            {
                QueryBuilder qry = AnalyticsFile.GetContinentQuery(item);
                yield return qry;
            }

            // countries
            foreach (string country in AnalyticsFile.Countries)
            {
                QueryBuilder country_qry = AnalyticsFile.GetCountryQuery(country);

                yield return country_qry;

            }

            // regions
            foreach (string region in AnalyticsFile.Regions)
            {
                QueryBuilder region_qry = AnalyticsFile.GetRegionQuery(region);
                yield return region_qry;

            }

            // cities
            foreach (string city in AnalyticsFile.Cities)
            {
                QueryBuilder city_qry = AnalyticsFile.GetCityQuery(city);
                yield return city_qry;
            }
            if (AnalyticsFile.IncludeROW)
            {
                QueryBuilder city_qry_ROW = AnalyticsFile.GetRestOfTheWorldQuery();
                yield return city_qry_ROW;

            }
        }

        /// <summary>
        /// Does nothing unless the file enables this section; otherwise reports visits by days
        /// since last visit, e.g. a VisitsName of "Visits" gives the heading "Days between visits".
        /// </summary>
        protected void AddDaysBetweenVisits(string section)
        {
            if (!AnalyticsFile.IncludeSectionDaysBetweenVisits) return;

            AddStandardsVisits(section, "Days between {0}".Fmt(VisitsName.ToLower()), "ga:daysSinceLastVisit");

        }


        /// <summary>
        /// Creates an empty table holding only the labels column. Its heading depends on the
        /// dimension: "Days", "Depth", or "Count" (shown as "#"). Any other dimension keeps the
        /// "XXX" placeholder heading.
        /// </summary>
        protected BELRIDOR.ChartLibrary.ReportTable CreateStandardVisitsTable(string name, string dim)
        {
            BELRIDOR.ChartLibrary.ReportTable table = new BELRIDOR.ChartLibrary.ReportTable(name);

            table.DefaultColumnWidth = "60px";
            table.DefaultDecimalCount = 0;

            string heading = "XXX";
            string uiheading = "XXX";

            if (dim == "ga:daysSinceLastVisit")
            {
                heading = "Days";
                uiheading = "Days";
            }
            else if (dim == "ga:pageDepth")
            {
                heading = "Depth";
                uiheading = "Depth";
            }
            else if (dim == "ga:visitCount")
            {
                heading = "Count";
                uiheading = "#";
            }
            table.AddLabelsColumn<string>(heading, uiheading, "70px");
            return table;
        }

        /// <summary>
        /// Opens a slide headed "section heading" and fills it with the distribution of visits over
        /// the integer values of dim. On the no-split path the work goes to
        /// AddStandardsVisitsPerTimer plus any stored Zipf tables. Otherwise it builds a
        /// main-versus-split percentage table, chart and intermediate table. The checks below can
        /// stop it early, leaving the slide with no content.
        /// </summary>
        protected void AddStandardsVisits(string section, string heading, string dim)
        {
            System.String sectionHeading = "{0} {1}".Fmt(section, heading);
            OpenSectionSlide(sectionHeading);


            // Visit-count reports need both split checks to pass; page-depth reports need the
            // categories-only check and get its info text.
            if (dim == "ga:visitCount")
            {
                if (!CheckNonBouncerSplit()) return;

                if (!CheckNonPagesSplit()) return;

            }
            if (dim == "ga:pageDepth")
            {
                if (!CheckROPCategoriesOnly()) return;

                AddROPInfoCategoriesOnly();
            }

            if (!AnalyticsFile.HasSplit)
            {
                AddStandardsVisitsPerTimer(section, heading, dim);
                // The Zipf tables stored for this section by AddStandardVisitsZipf are emitted
                // here, after the per-timer tables, only when statistics are enabled.
                if (_mZipTables.Count > 0)
                {
                    if (AnalyticsFile.ApplyStatistics)
                    {
                        foreach (ReportTable zipTable in _mZipTables[section])
                        {
                            AddIntermediateTableWithHeading(zipTable, null);
                        }
                    }
                }


                return;
            }
            BELRIDOR.ChartLibrary.ReportTable table = CreateStandardVisitsTable(heading, dim);

            {
                // A table loaded from the sheet is used as is; only when loading fails is the data
                // downloaded and the columns and rows built below.
                if (!LoadSheetTable(table))
                {
                    QueryBuilder numberOfVisitsByDim = new QueryBuilder("");
                    numberOfVisitsByDim.SetSingleDimension(dim);

                    numberOfVisitsByDim.SetMetrics("ga:visits");

                    BELRIDOR.ChartLibrary.ReportTable main_table;
                    BELRIDOR.ChartLibrary.ReportTable split_table;

                    // One query with the dimension and ga:visits; the downloaded table's columns
                    // are named after those fields, which is why rows are read with
                    // Field<int>(dim).
                    if (!DownloadTables(numberOfVisitsByDim.ToString(), out main_table, out split_table, heading))
                        return;

                    // The row labels are the distinct dimension values seen in either the main or
                    // the split data, so a value present only in the split still gets a row (with
                    // a main count of 0).
                    IEnumerable<int> total_range = main_table.DataRows.Select(p => p.Field<int>(dim)).Distinct();
                    if (split_table != null)
                        total_range = split_table.DataRows.Select(p => p.Field<int>(dim)).Distinct().Union(total_range);

                    // Page depth starts at 1, so 0 values are dropped; other dimensions start at
                    // 0, so only negatives are dropped. Only in the dropping case is the range
                    // sorted ascending; otherwise it keeps the order in which values were first
                    // met.
                    if (dim == "ga:pageDepth")
                    {
                        var zeroCount = total_range.Where(p => p == 0);
                        if (zeroCount.Count() > 0)
                        {
                            ExecContext.LogWarningLine("Warning: {0}: Data feed contains data with {1} = 0 !".Fmt(section, dim));
                            total_range = total_range.Where(p => p > 0).OrderBy(p2 => p2);
                        }
                    }
                    else
                    {
                        var negativeCount = total_range.Where(p => p < 0);
                        if (negativeCount.Count() > 0)
                        {
                            ExecContext.LogWarningLine("Warning: {0}: Data feed contains data with {1} < 0 !".Fmt(section, dim));
                            total_range = total_range.Where(p => p >= 0).OrderBy(p2 => p2);
                        }

                    }
                    // Percentage columns come first, then counts; the split and difference columns
                    // exist only when a split table was downloaded.
                    string width = "80px";
                    table.AddDataColumn<double>("Visits%", VisitsPercentLabel, width);

                    if (split_table != null)
                    {
                        table.AddDataColumn<double>("Split%", SplitPercentLabel, width);
                        if (AnalyticsFile.IncludeDifferences)
                        {
                            table.AddDataColumn<double>("Difference%", ToPercent("Diff"), width);
                        }
                    }

                    table.AddDataColumn<int>("Visits");
                    if (split_table != null)
                    {
                        table.AddDataColumn<int>("Split#", SplitLabel, width);
                        if (AnalyticsFile.IncludeDifferences)
                        {
                            table.AddDataColumn<int>("Difference", ToCount("Diff"), width);
                        }
                    }
                    // Totals cover only the kept dimension values, so rows dropped above do not
                    // count toward 100%.
                    int total_visits = 0;
                    int total_split = 0;
                    foreach (int val in total_range)
                    {
                        int count = main_table.DataRows.Where(p => p.Field<int>(dim) == val).Sum(p => p.Field<int>("ga:visits"));
                        total_visits += count;
                    }
                    table.DataSeries = new StringList("Visits%");
                    if (split_table != null)
                    {
                        table.DataSeries.Add("Split%");
                        // With a split present, the main column headings switch from the generic
                        // labels to the base name so the two series are told apart.
                        table.ColumnHeaders["Visits%"] = ToPercent(AnalyticsFile.UIBaseName);
                        table.ColumnHeaders["Visits"] = ToCount(AnalyticsFile.UIBaseName);
                        table.DataSerieTitles["Visits%"] = ToPercent(AnalyticsFile.UIBaseName);
                        table.DataSerieTitles["Visits"] = ToCount(AnalyticsFile.UIBaseName);

                        foreach (int val in total_range)
                        {
                            int count = split_table.DataRows.Where(p => p.Field<int>(dim) == val).Sum(p => p.Field<int>("ga:visits"));
                            total_split += count;
                        }
                    }

                    // Each row's count sums ga:visits over all source rows with that value. For
                    // example, a count of 50 against a total of 200 gives 0.25, which becomes 25
                    // before Round. A zero total leaves the percentage at 0 instead of dividing by
                    // zero.
                    foreach (int val in total_range)
                    {
                        DataRow row = table.Rows.Add();
                        row[table.LabelsColumn] = val;

                        int count = main_table.DataRows.Where(p => p.Field<int>(dim) == val).Sum(p => p.Field<int>("ga:visits"));
                        row["Visits"] = count;
                        double per = 0;
                        if (total_visits > 0)
                            per = (double)count / total_visits;
                        per = Round(per * 100d);
                        row["Visits%"] = per;

                        if (split_table != null)
                        {
                            int count_split = split_table.DataRows.Where(p => p.Field<int>(dim) == val).Sum(p => p.Field<int>("ga:visits"));
                            row["Split#"] = count_split;
                            double per_split = 0;
                            if (total_split > 0)
                                per_split = (double)count_split / total_split;
                            per_split = Round(per_split * 100d);
                            row["Split%"] = per_split;
                        }

                    }



                    // The grand total row is added after all data rows, so it is not among the
                    // rows used for percentages above.
                    table.AddGrandTotalRow();

                    // Output and chart are capped at the configured number of observations, e.g.
                    // 40 rows and a setting of 25 shows 25.
                    table.MaxOutputCount = Math.Min(table.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);

                    if (AnalyticsFile.HasSplit)
                    {
                        // Difference columns were only created when IncludeDifferences is on, so
                        // the same flag guards filling them.
                        if (AnalyticsFile.IncludeDifferences)
                        {
                            table.SetDifferenceColumn<double>("Difference", "Split#", "Visits");
                            table.SetDifferenceColumn<double>("Difference%", "Split%", "Visits%");
                        }
                    }

                    if (AnalyticsFile.HasSplit && AnalyticsFile.ApplyStatistics)
                    {
                        // The chi-square test compares the main and split count columns, not the
                        // percentages.
                        AddChiSquareColumnTo(table, "Visits", "Split#");
                    }
                }

                // When set, the method stops after building the table and before the chart and
                // intermediate table are added.
                if (UnsupportedReportSheetTable) return;


                {
                    // generate chart
                    CustomChart chart = new CustomChart();
                    // The chart shows the same capped rows as the table and the same series, with
                    // a fixed 0–100 axis because every series holds percentages.
                    chart.MaxDataCount = table.MaxOutputCount;

                    chart.Type = AnalyticsFile.DefaultChartType;
                    chart.LabelsColumn = table.LabelsColumn;
                    chart.LabelAxisTitle = heading;
                    chart.DataAxisTitle = "Visits (in %)";
                    chart.DataAxisMinimum = 0;
                    chart.DataAxisMaximum = 100;
                    chart.Width = this.ChartWidth;
                    chart.Height = this.ChartHeight;

                    chart.Series = table.DataSeries;
                    chart.SerieTitles = table.DataSerieTitles;

                    chart.DataTable = table;

                    AddChart(chart, ChartSuffix.SplitInfo);

                    AddIntermediateTable(2, table);

                }

            }




        }

        /// <summary>
        /// Gets or creates the per-section list in _mZipTables and appends the two Zipf tables for
        /// src to it. Repeated calls for one section keep adding to the same list.
        /// </summary>
        void AddStandardVisitsZipf(string section, ReportTable src, IEnumerable<string> cols)
        {
            List<ReportTable> list = null;
            if (!_mZipTables.TryGetValue(section, out list))
            {
                list = new List<ReportTable>();
                _mZipTables[section] = list;
            }
            AddZipf(list, src, cols);
        }

        /// <summary>
        /// Builds a fit table and a one-row parameter table for the first rows of src, then adds a
        /// "Zipf" column to src. Each fit row's value is the sum of the given columns; e.g. with
        /// cols Visits and Split#, 30 and 10 give 40. Values are normalised to fractions of the
        /// total. The best parameters are found by MinDistance, and the fitted values are written
        /// back.
        /// </summary>
        void AddZipf(List<ReportTable> list, ReportTable src, IEnumerable<string> cols)
        {
            BELRIDOR.ChartLibrary.ReportTable zipf_dt = new BELRIDOR.ChartLibrary.ReportTable("Zipf test: {0}".Fmt(src.TableName));

            zipf_dt.DefaultColumnWidth = "80px";
            zipf_dt.DefaultDecimalCount = 6;
            
            // This setting is keyed by src's labels column name, before the labels column is
            // copied into zipf_dt.
            zipf_dt.ColumnDecimalCounts[src.LabelsColumn] = 0;
            
            zipf_dt.ColumnWidths[src.LabelsColumn] = "50px";
            
            zipf_dt.AddLabelsColumnFrom(src);
            zipf_dt.ColumnWidths[zipf_dt.LabelsColumn] = "50px";
            zipf_dt.AddDataColumn<double>("Visits%", VisitsPercentLabel);
            zipf_dt.AddDataColumn<double>("Zipf", "Zipf");
            zipf_dt.AddDataColumn<double>("Distance", "Distance");

            zipf_dt.AddDataColumn<double>("Visits", VisitsLabel);
            zipf_dt.ColumnDecimalCounts["Visits"] = 0;
            // Only the first NumberOfObservations proper rows of src are fitted, matching the cap
            // used on the report tables.
            zipf_dt.MaxOutputCount = Math.Min(src.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
            foreach (DataRow src_row in src.ProperDataRows.Take(zipf_dt.MaxOutputCount.Value))
            {
                DataRow zipfRow = zipf_dt.Rows.Add();
                zipfRow[zipf_dt.LabelsColumn] = src_row[src.LabelsColumn];
                double zipf_visist = 0;
                foreach (string col in cols)
                {
                    zipf_visist += src_row.Get<double>(col);
                }
                zipfRow["Visits"] = zipf_visist;
            }
            // Visits% here holds a fraction, e.g. 40 out of 200 is 0.2, because it is compared
            // directly with the PL density value. A zero total leaves every fraction at 0.
            double zipf_total = zipf_dt.SumProperDouble("Visits");
            foreach (DataRow zipf_row in zipf_dt.ProperDataRows)
            {
                double tmp1 = zipf_row.Get<double>("Visits");
                double tmp2 = 0;
                if (zipf_total != 0) tmp2 = tmp1 / zipf_total;
                zipf_row["Visits%"] = tmp2;

            }

            double ahat_d;
            double lambdahat_d;
            // MinDistance leaves the table holding the last grid point's values, so ComputeZipf is
            // run again with the best pair to put the fitted values back.
            MinDistance(out ahat_d, out lambdahat_d, zipf_dt);

            ComputeZipf(ahat_d, lambdahat_d, zipf_dt);

            BELRIDOR.ChartLibrary.ReportTable zipf2_dt = new BELRIDOR.ChartLibrary.ReportTable("Zipf parameters: {0}".Fmt(src.TableName));
            zipf2_dt.DefaultDecimalCount = 1;
            zipf2_dt.DefaultColumnWidth = "80px";
            zipf2_dt.AddDataColumn<double>("my", "my");
            zipf2_dt.AddDataColumn<double>("lambda", "lambda");
            DataRow zipf_r = zipf2_dt.Rows.Add();
            zipf_r["my"] = ahat_d;
            zipf_r["lambda"] = lambdahat_d;

            src.AddDataColumn<double>("Zipf", "Zipf", "60px");
            src.ColumnDecimalCounts["Zipf"] = 0;

            // Fitted values are copied to src by position, so src's first rows must be its proper
            // data rows in the same order as ProperDataRows. They are scaled by 100 to match src's
            // percentage columns.
            int idx = 0;
            foreach (DataRow zipf1_dr in zipf_dt.DataRows)
            {
                DataRow sw = src.Rows[idx++];
                sw["Zipf"] = zipf1_dr.Get<double>("Zipf") * 100;

            }
            // The fit table goes in before the parameter table, which is the order
            // AddStandardsVisits emits them.
            list.Add(zipf_dt);
            list.Add(zipf2_dt);
        }



        /// <summary>
        /// Returns the inverse Gaussian density at L with mean my and shape lambda. For example,
        /// L=1, lambda=1, my=1 gives sqrt(1/(2π)) ≈ 0.399. At L=0 the result is not a number, which
        /// ComputeZipf avoids by shifting labels.
        /// </summary>
        protected double PL(double L, double lambda, double my)
        {
            double Pi = Math.PI;

            return Math.Sqrt(lambda / (2 * Pi * Math.Pow(L, 3))) * Math.Exp(-lambda * (Math.Pow(L - my, 2) / (2 * Math.Pow(my, 2) * L)));


        }

        /// <summary>
        /// Grid search over my and lambda from 0.1 to about 10 in steps of 0.1. For each pair it
        /// recomputes the table's Distance column and keeps the pair with the smallest sum of
        /// squared distances. Because the comparison is strict, ties keep the earlier pair, and
        /// (0.1, 0.1) is kept when nothing beats it. That is about ten thousand passes over the
        /// table.
        /// </summary>
        protected void MinDistance(out double minmy, out double minlambda, BELRIDOR.ChartLibrary.ReportTable table)
        {
            double my = 0.1;
            double lambda = 0.1;
            double stepsize = 0.1;
            minmy = 0.1;
            minlambda = 0.1;
            ComputeZipf(my, lambda, table);
            double min_dist = table.SumProperDouble("Distance");

            while (lambda <= 10)
            {
                my = 0.1;
                while (my <= 10)
                {
                    ComputeZipf(my, lambda, table);
                    double dist = table.SumProperDouble("Distance");
                    if (dist < min_dist)
                    {
                        min_dist = dist;
                        minmy = my;
                        minlambda = lambda;
                    }
                    my = my + stepsize;
                }
                lambda = lambda + stepsize;
            }
        }

        /// <summary>
        /// Writes each proper row's model value into "Zipf" and its squared gap from "Visits%" into
        /// "Distance". The labels column must hold integers, because it is read as the position L.
        /// </summary>
        protected void ComputeZipf(double my, double lambda, BELRIDOR.ChartLibrary.ReportTable dt2)
        {
            bool StartAtZero = false;
            // The shift is decided from the first row only. If the first label is 0, every label
            // is moved up by one, so e.g. days 0,1,2 are evaluated at L=1,2,3 and PL never sees
            // L=0.
            if (dt2.ProperDataRows.FirstOrDefault() != null)
            {
                int startpos = dt2.ProperDataRows.FirstOrDefault().Get<int>(dt2.LabelsColumn);
                StartAtZero = (startpos == 0);
            }

            foreach (DataRow dt2_row in dt2.ProperDataRows)
            {

                double V_perct;
                int iL;
                double Zipf;

                V_perct = dt2_row.Get<double>("Visits%");
                iL = dt2_row.Get<int>(dt2.LabelsColumn);
                if (StartAtZero) iL++;
                Zipf = PL(iL, lambda, my);
                dt2_row["Zipf"] = Zipf;
                dt2_row["Distance"] = Math.Pow(Zipf - V_perct, 2);

            }
        }


    }
}
