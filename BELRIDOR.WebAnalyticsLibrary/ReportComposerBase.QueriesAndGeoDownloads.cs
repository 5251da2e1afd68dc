/*
 * Sets the date range and time dimensions of analytics queries, composes the hours-of-the-day
 * section, fills in estimated rows for days missing from sampled data, and downloads per-country
 * tables for geographic areas. Query dates come either from the top of the composer's start and
 * end date stacks or from the analytics file's primary, total or split spans, and SetOverTime
 * chooses among these for each OverTime value. Estimated data flows from GetRows through
 * PrepareEstimatedData, CreateSamples and CreateMissingRow into the table's EstimatedData, which
 * GetRows and OutputEstimatedData later read. The geographic download methods are iterators:
 * nothing is queried until the caller enumerates them, and the aggregate tables are built only
 * after the country tables have been yielded.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public abstract partial class ReportComposerBase<T>
        : DisposableController
        , IVariableSource
        , IReportComposer
        where T : WebAnalyticsFile
    {
        #region Public Methods

        /// <summary>
        /// Each OverTime value picks a date range and decides whether time dimensions stay on the
        /// query. The values ending in OverTime add time dimensions, and the others remove them.
        /// None removes time dimensions but leaves the query's dates untouched. A value not listed
        /// here leaves qb unchanged.
        /// </summary>
        public void SetOverTime(QueryBuilder qb, OverTime overtime)
        {
            switch (overtime)
            {
                case OverTime.None:
                    qb.RemoveTimeDimensions();
                    break;
                case OverTime.CurrentDates:
                    // The current dates are whatever sits on top of the two date stacks at the
                    // time of the call. Pushes or pops done elsewhere therefore change the range
                    // that later calls get.
                    qb.StartDate = this._mStartDateStack.Peek();
                    qb.EndDate = this._mEndDateStack.Peek();
                    qb.RemoveTimeDimensions();
                    break;
                case OverTime.CurrentDatesOverTime:
                    qb.StartDate = this._mStartDateStack.Peek();
                    qb.EndDate = this._mEndDateStack.Peek();
                    this.AddTimeDimensions(qb);
                    break;
                case OverTime.Period:
                    qb.StartDate = this.AnalyticsFile.PrimaryComputedDateSpan.Start;
                    qb.EndDate = this.AnalyticsFile.PrimaryComputedDateSpan.End;
                    qb.RemoveTimeDimensions();
                    break;
                case OverTime.PeriodOverTime:
                    qb.StartDate = this.AnalyticsFile.PrimaryComputedDateSpan.Start;
                    qb.EndDate = this.AnalyticsFile.PrimaryComputedDateSpan.End;
                    this.AddTimeDimensions(qb);
                    break;
                case OverTime.PeriodAndSplit:
                    qb.StartDate = this.AnalyticsFile.ComputedTotalDateSpan.Start;
                    qb.EndDate = this.AnalyticsFile.ComputedTotalDateSpan.End;
                    qb.RemoveTimeDimensions();
                    break;
                case OverTime.PeriodAndSplitOverTime:
                    qb.StartDate = this.AnalyticsFile.ComputedTotalDateSpan.Start;
                    qb.EndDate = this.AnalyticsFile.ComputedTotalDateSpan.End;
                    this.AddTimeDimensions(qb);
                    // Only the total-span over-time case also adds the time dimensions used for
                    // statistics.
                    this.AddTimeDimensionsForStatistics(qb);
                    break;
                case OverTime.Split:
                    qb.StartDate = this.AnalyticsFile.ComputedSplitSpan.Start;
                    qb.EndDate = this.AnalyticsFile.ComputedSplitSpan.End;
                    qb.RemoveTimeDimensions();
                    break;
                case OverTime.SplitOverTime:
                    qb.StartDate = this.AnalyticsFile.ComputedSplitSpan.Start;
                    qb.EndDate = this.AnalyticsFile.ComputedSplitSpan.End;
                    this.AddTimeDimensions(qb);
                    break;
            }
        }

        /// <summary>
        /// Goes through AnalyticsFile.GetQuery, whereas every GetRaw variant below uses
        /// GetRawQuery, and then stamps on the current stack dates.
        /// </summary>
        public QueryBuilder GetQuery(string qstring)
        {
            var qb = this.AnalyticsFile.GetQuery(qstring);
            qb.StartDate = this._mStartDateStack.Peek();
            qb.EndDate = this._mEndDateStack.Peek();
            return qb;
        }

        /// <summary>
        /// The GetRaw variants differ only in which span supplies StartDate and EndDate: the total
        /// span here, then the primary span, the split span and the current stack dates.
        /// </summary>
        public QueryBuilder GetRawQueryWithTotalDates(string qstring)
        {
            var qb = this.AnalyticsFile.GetRawQuery(qstring);
            qb.StartDate = this.AnalyticsFile.ComputedTotalDateSpan.Start;
            qb.EndDate = this.AnalyticsFile.ComputedTotalDateSpan.End;
            return qb;
        }

        public QueryBuilder GetRawQueryWithPrimaryDates(string qstring)
        {
            var qb = this.AnalyticsFile.GetRawQuery(qstring);
            qb.StartDate = this.AnalyticsFile.PrimaryComputedDateSpan.Start;
            qb.EndDate = this.AnalyticsFile.PrimaryComputedDateSpan.End;
            return qb;
        }

        public QueryBuilder GetRawQueryWithSplitDates(string qstring)
        {
            var qb = this.AnalyticsFile.GetRawQuery(qstring);
            qb.StartDate = this.AnalyticsFile.ComputedSplitSpan.Start;
            qb.EndDate = this.AnalyticsFile.ComputedSplitSpan.End;
            return qb;
        }

        public QueryBuilder GetRawQueryWithDates(string qstring)
        {
            var qb = this.AnalyticsFile.GetRawQuery(qstring);
            qb.StartDate = this._mStartDateStack.Peek();
            qb.EndDate = this._mEndDateStack.Peek();
            return qb;
        }

        /// <summary>
        /// Sets no dates, so the query keeps whatever range AnalyticsFile.GetRawQuery gave it.
        /// </summary>
        public QueryBuilder GetRawQuery(string qstring)
        {
            var qb = this.AnalyticsFile.GetRawQuery(qstring);
            return qb;
        }

        #endregion Public Methods

        #region Protected Methods

        protected void AddHoursOfTheDay(string section)
        {
            // When the section is switched off, the method returns before any slide is opened.
            if (!AnalyticsFile.IncludeSectionHoursOfTheDay)
                return;

            string slide = "{0} Hours of the day".Fmt(section);
            OpenSectionSlide(slide);

            // The section slide is already open at this point, so returning here leaves a slide
            // with no table or chart.
            if (!CheckNonPagesSplit())
                return;

            // compose

            ReportTable visitsTable = null;
            ReportTable splitTable = null;

            // Data is downloaded only when no report sheet is set. Otherwise visitsTable and
            // splitTable stay null, and the table is expected to come from LoadSheetTable.
            if (AnalyticsFile.ReportSheet == null)
            {
                string queryString = @"dimensions=ga:hour&metrics=ga:visits";
                var query = new QueryBuilder(queryString);
                if (!this.DownloadTables(query.ToString(), out visitsTable, out splitTable, "Hours of the day"))
                    return;
            }

            ReportTable t = new ReportTable("Hours of the day");

            // The table is built by hand only when LoadSheetTable does not supply it. The Split
            // and Split% columns exist only when a split table was downloaded.
            if (!this.LoadSheetTable(t))
            {
                t.AddLabelsColumn<int>("Hour", "Hour", "60px");
                t.AddDataColumn<double>("Visits%", this.VisitsPercentLabel, "60px");
                if (splitTable != null) { t.AddDataColumn<double>("Split%", this.SplitPercentLabel, "60px"); }
                t.AddDataColumn<int>("Visits", this.VisitsLabel, "60px");
                if (splitTable != null) { t.AddDataColumn<int>("Split", this.SplitLabel, "60px"); }

                t.DataSeries.Clear();
                t.DataSeries.Add("Visits%");
                if (splitTable != null)
                    t.DataSeries.Add("Split%");

                // Zero decimals make the percent columns display as whole numbers. The Split%
                // entry is set even when that column is absent.
                t.ColumnDecimalCounts["Visits%"] = 0;
                t.ColumnDecimalCounts["Split%"] = 0;

                // Makes exactly 24 rows, for hours 0 to 23. Each row sums every downloaded row
                // with that ga:hour, so several rows per hour collapse into one value. For
                // example, rows for hour 3 with 10 and 5 visits give 15, and an hour with no rows
                // gets 0.
                for (int i = 0; i < 24; i++)
                {
                    DataRow dr = t.Rows.Add();
                    dr["Hour"] = i;
                    dr["Visits"] = visitsTable.DataRows
                        .Where(p => p.Field<int>("ga:hour") == i)
                        .Sum(p => p.Field<int>("ga:visits"));
                    if (splitTable != null)
                        dr["Split"] = splitTable.DataRows
                            .Where(p => p.Field<int>("ga:hour") == i)
                            .Sum(p => p.Field<int>("ga:visits"));
                }

                // Runs after all 24 rows are filled and before the grand total row is added.
                t.SetPercentColumn("Visits", "Visits%");
                if (splitTable != null)
                    t.SetPercentColumn("Split", "Split%");

                t.AddGrandTotalRow();


                // NOTE: Add this after total row, otherwise
                // it's going to be counted when adding total row.
                t.AlternateDataSeries = t.DataSeries.Clone();
                // Without a split, chi-square columns are added for Visits alone. With a split,
                // Visits is tested against Split.
                if (this.AnalyticsFile.ApplyStatistics)
                {
                    if (!this.AnalyticsFile.HasSplit)
                        AddChiSquareColumns(t, "Visits");
                    else if (this.AnalyticsFile.HasSplit)
                        AddChiSquareColumnTo(t, "Visits", "Split");
                }
                SetStandardSplitHeaders(t);
            }

            // Stops after the table is prepared but before any chart or output when the sheet
            // table is not supported.
            if (UnsupportedReportSheetTable)
                return;

            // Add chart
            var chart = new CustomChart();
            chart.Type = this.AnalyticsFile.DefaultChartType;
            chart.LabelsColumn = t.LabelsColumn;
            chart.EnableLegend = true;
            // The data count comes from ProperDataRows, not Rows, so it is taken from the table
            // after the grand total row exists.
            chart.MaxDataCount = t.ProperDataRows.Count();
            chart.DataAxisTitle = "{0} (in %)".Fmt(this.VisitsName);
            chart.LabelAxisTitle = "Hour of the day";
            chart.EnableAutoBenchmark = false;
            // With statistics on, a fixed benchmark of 4 replaces the automatic benchmark, which
            // is disabled just above.
            if (this.AnalyticsFile.ApplyStatistics)
                chart.BenchmarkValue = 4;
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            // The chart plots AlternateDataSeries, the copy of the series taken after the grand
            // total row was added.
            chart.Series = t.AlternateDataSeries;
            chart.SerieTitles = t.DataSerieTitles;
            chart.DataTable = t;
            this.AddChart(chart, ChartSuffix.SplitInfo);
            AddIntermediateTable(2, t);
        }

        /// <summary>
        /// Applies the same three gates as the single-table overload and then delegates each table
        /// to it. That overload checks the gates again and also skips null tables and data-archive
        /// generation.
        /// </summary>
        protected void OutputEstimatedData(ReportTableSet set)
        {
            if (!this.IncludeIntermediateTables)
                return;

            if (!this.AnalyticsFile.IncludeSectionEstimatedDataTables)
                return;

            if (!this.AnalyticsFile.ApplyStatistics)
                return;

            foreach (var table in set.Tables)
                OutputEstimatedData(table);
        }

        protected void OutputEstimatedData(ReportTable table)
        {
            if (table == null)
                return;

            if (GenerationType == GenerationType.DataArchive)
                return;

            if (!this.IncludeIntermediateTables)
                return;

            if (!this.AnalyticsFile.IncludeSectionEstimatedDataTables)
                return;

            if (!this.AnalyticsFile.ApplyStatistics)
                return;

            // Outputs only a table whose EstimatedData was built earlier, for example by GetRows
            // while statistics were on.
            if (table.EstimatedData == null)
                return;

            this.AddIntermediateTableWithHeading(table.EstimatedData, table.EstimatedData.TableName);
        }

        /// <summary>
        /// Lazily flattens the rows of every table in the set, with the same estimated-row
        /// substitution that the single-table overload performs.
        /// </summary>
        protected IEnumerable<DataRow> GetRows(ReportTableSet set)
        {
            foreach (var t in set.Tables)
                foreach (var r in GetRows(t))
                    yield return r;
        }

        /// <summary>
        /// Lazy: nothing runs until enumeration. When statistics apply, EstimatedData is cleared
        /// and rebuilt for every row, and a row whose SAMPLED flag is true is replaced by the
        /// estimated row at the same index.
        /// </summary>
        protected IEnumerable<DataRow> GetRows(ReportTable table)
        {
            foreach (var p in table.DataRows)
            {
                if (this.AnalyticsFile.ApplyStatistics)
                {
                    table.EstimatedData = null;
                    PrepareEstimatedData(table);
                    // The column check comes first, so the flag is read only when a SAMPLED column
                    // exists. Field<bool> throws when that cell holds DBNull.
                    if (table.Columns.Contains("SAMPLED") && p.Field<bool>("SAMPLED") && table.EstimatedData != null)
                    {
                        // Uses the row's position in table.Rows to index EstimatedData.Rows, so
                        // the estimated table needs at least that many rows.
                        yield return table.EstimatedData.Rows[table.Rows.IndexOf(p)];
                        continue;
                    }
                }

                yield return p;
            }
        }
        private void PrepareEstimatedData(ReportTable table)
        {
            // The estimated table takes the source table's columns. For an empty source it is left
            // with columns and no rows.
            table.EstimatedData = new ReportTable(
                "Estimated data: {0}".Fmt(table.TableName));
            table.EstimatedData.AddColumns(table);

            if (table.Rows.Count == 0)
                return;

            // Missing days are the whole days between each total-span end and its rounded
            // counterpart, minus one. For example, a start of the 1st rounded to the 5th gives 4
            // days, so 3 are missing. The int cast drops any fractional day.
            DateTime start = AnalyticsFile.ComputedTotalDateSpan.Start;
            DateTime end = AnalyticsFile.ComputedTotalDateSpan.End;
            var s2 = AnalyticsFile.RoundStartDate1(start);
            var e2 = AnalyticsFile.RoundEndDate1(end);

            int missingDaysAtStart = (int)(s2 - start).TotalDays - 1;
            int missingDaysAtEnd = (int)(e2 - end).TotalDays - 1;

            // Estimated rows are added only when both the start and the end are missing at least
            // one day.
            if (missingDaysAtStart > 0 && missingDaysAtEnd > 0)
            {
                if (missingDaysAtStart > 0)
                {
                    // Start-side samples come from the rows whose time matches the span start. The
                    // loop index is passed on as the position in each string sample list.
                    var samples1 = CreateSamples(table, start, missingDaysAtStart);
                    for (int i = 0; i < missingDaysAtStart; i++)
                    {
                        int d1 = i + 1;
                        // Start-side dates are days 1 up to the missing count in the start's
                        // month. For example, 3 missing days in March give March 1, 2 and 3.
                        var d = new DateTime(start.Year, start.Month, d1);
                        CreateMissingRow(table, table.EstimatedData, d, i, samples1);
                    }
                }
                if (missingDaysAtEnd > 0)
                {
                    var samples = CreateSamples(table, end, missingDaysAtEnd);
                    for (int i = 0; i < missingDaysAtEnd; i++)
                    {
                        // End-side dates continue from the end's day in the same month. For
                        // example, an end on the 28th with 2 missing days gives the 29th and 30th.
                        int d1 = end.Day + i + 1;
                        var d = new DateTime(end.Year, end.Month, d1);
                        CreateMissingRow(table, table.EstimatedData, d, i, samples);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one row to temp. The time columns are filled from d, each int or double column
        /// gets the same averaged sample on every row, and each string column gets the entry at
        /// position day. Columns of any other type keep their defaults.
        /// </summary>
        protected DataRow CreateMissingRow(
            ReportTable table, ReportTable temp, DateTime d, int day,
            Dictionary<string, object> samples)
        {
            DataRow r = temp.Rows.Add();
            string d1 = d.ToGoogleDate();
            DateTime d2 = d1.GetDateTimeValue().Value;

            foreach (var col in temp.RawColumns)
            {
                // Month and week are zero-padded to two digits, so month 3 is stored as "03". The
                // year is stored unpadded.
                if (col.ColumnName == "ga:year")
                    r[col.ColumnName] = d.Year.ToString();
                else if (col.ColumnName == "ga:month")
                    r[col.ColumnName] = d.Month.ToString().PadLeft(2, '0');
                else if (col.ColumnName == "ga:week")
                    r[col.ColumnName] = d.GetWeekOfYear().ToString().PadLeft(2, '0');
                else if (col.ColumnName == "ga:date")
                    r[col.ColumnName] = d1;
                else if (col.DataType == typeof(int))
                    r[col.ColumnName] = samples[col.ColumnName];
                else if (col.DataType == typeof(double))
                    r[col.ColumnName] = samples[col.ColumnName];
                else if (col.DataType == typeof(string))
                {
                    // String samples must be the List<string> that CreateSamples builds, and it
                    // must hold an entry at index day.
                    var sampleCol = (List<string>)samples[col.ColumnName];
                    string sample = sampleCol[day];
                    r[col.ColumnName] = sample;
                }
            }
            return r;
        }

        /// <summary>
        /// Builds one sample per non-time column from the rows that match the time key of start. An
        /// int column gets the rounded average, a double column gets the plain average, and a
        /// string column gets a list of dayCount or more items spread in proportion to how often
        /// each item occurs.
        /// </summary>
        protected Dictionary<string, object> CreateSamples(
            ReportTable table, DateTime start, int dayCount)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();

            // Build time string
            string time = "";

            // The time key follows the file's granularity. For March 2020 the month key is
            // "2020:03", week 7 of that year gives "2020:07", and a year key is just "2020".
            switch (AnalyticsFile.GranularityType)
            {
                case GranularityType.Day:
                    time = start.ToGoogleDate();
                    break;
                case GranularityType.Month:
                    time = "{0}:{1}".Fmt(start.Year, start.Month.ToString().PadLeft(2, '0'));
                    break;
                case GranularityType.Week:
                    time = "{0}:{1}".Fmt(start.Year, start.GetWeekOfYear().ToString().PadLeft(2, '0'));
                    break;
                case GranularityType.Year:
                    time = "{0}".Fmt(start.Year);
                    break;
            }

            // rows1 is a deferred query that is evaluated again on every Count, Average and
            // Count(predicate) below.
            var rows1 = table.DataRows.Where(p => this.MatchesTime(p, time));
            var rowCount = rows1.Count();

            foreach (var col in table.RawColumns)
            {
                if (col.ColumnName == "ga:year" ||
                    col.ColumnName == "ga:month" ||
                    col.ColumnName == "ga:week" ||
                    col.ColumnName == "ga:date")
                    continue;

                if (col.DataType == typeof(int))
                {
                    int r = 0;
                    // The rowCount guard prevents calling Average on an empty sequence, which
                    // throws; such a column averages to 0 instead. Math.Round rounds half to even,
                    // so values 3, 4 and 6 average 4.33 and give 4, and an average of 2.5 gives 2.
                    if (rowCount > 0)
                        r = (int)Math.Round(rows1.Average(p =>
                            p.Get<int>(col.ColumnName)));
                    d[col.ColumnName] = r;
                }
                else if (col.DataType == typeof(double))
                {
                    double r = 0;
                    if (rowCount > 0)
                        r = rows1.Average(p =>
                            (double)p.Get<double>(col.ColumnName));
                    d[col.ColumnName] = r;
                }
                else if (col.DataType == typeof(string))
                {
                    // When no row matches the time key, the distinct items and the divisor come
                    // from the whole table instead. Each item's count is still taken from rows1.
                    int rows1Count = rowCount;
                    var distinctItems = rows1
                        .Select(p => p.Get<string>(col.ColumnName))
                        .Distinct()
                        .ToArray();
                    if (distinctItems.Count() == 0)
                    {
                        distinctItems = table.DataRows
                            .Select(p => p.Get<string>(col.ColumnName))
                            .Distinct()
                            .ToArray();
                        rows1Count = table.DataRows.Count();
                    }

                    var distinct2 = new List<Sample>();
                    foreach (var item in distinctItems)
                    {
                        var s = new Sample();
                        s.Item = item;
                        s.Count = rows1.Count(p => p.Get<string>(col.ColumnName) == item);
                        s.Percent = (double)s.Count / (double)rows1Count;
                        distinct2.Add(s);
                    }

                    // Sorts by count in descending order, so the most frequent item comes first
                    // and is later used for padding.
                    distinct2.Sort((a, b) => -a.Count.CompareTo(b.Count));

                    var distinct1 = new List<string>();
                    foreach (var s in distinct2)
                    {
                        // Each item is repeated Ceiling(percent × dayCount) times. With dayCount
                        // 4, an item in 3 of 4 rows gives 3 copies and one in 1 of 4 gives 1,
                        // which yields [A, A, A, B]. Rounding up can make the list longer than
                        // dayCount.
                        int num = (int)Math.Ceiling(s.Percent * dayCount);
                        for (int i = 0; i < num; i++)
                        {
                            distinct1.Add(s.Item);
                        }
                    }

                    // Pads a short list with the most frequent item until it holds dayCount
                    // entries. When there are no items at all, the list stays empty.
                    while (distinct1.Count < dayCount && distinct2.Count() > 0)
                        distinct1.Add(distinct2.First().Item);

                    d[col.ColumnName] = distinct1;
                }
            }

            return d;
        }

        /// <summary>
        /// Filters the rows from GetRows(table) by time, so estimated substitutes for sampled rows
        /// are included.
        /// </summary>
        protected IEnumerable<DataRow> GetRows(string time, ReportTable table)
        {
            foreach (var p in GetRows(table))
                if (this.MatchesTime(p, time))
                    yield return p;
        }

        protected IEnumerable<ReportTable> DownloadGeographicAreasDataForMedium(
            QueryMedium source, OverTime overtime, RestOfMode ropmode)
        {
            // Passing null metrics leaves each country query with its own metrics.
            return DownloadGeographicAreasDataForMedium(source, overtime, ropmode, (IEnumerable<string>)null);
        }

        protected IEnumerable<ReportTable> DownloadGeographicAreasDataForMedium(
            QueryMedium source, OverTime overtime, RestOfMode ropmode, IEnumerable<string> metrics)
        {
            // A null medium yields no tables at all, not even the aggregates.
            if (source == null)
                yield break;

            // aggr1 collects the primary-period aggregates and aggr2 the split-period ones, across
            // all countries.
            var aggr1 = new ReportTable("Primary Overall Google Analytics Report");
            var aggr2 = new ReportTable("Split-Period Overall Google Analytics Report");

            // First, fetch country data
            // Build query
            foreach (var country in source.GetMediumCountries())
            {
                // override metrics
                if (metrics != null)
                    country.SetMetrics(metrics);

                // Each country query has a country dimension sorted by country. The country's own
                // query parts are added to it, and the dates and time dimensions are then set by
                // the overtime mode.
                QueryBuilder query = new QueryBuilder("dimensions=ga:country", "sort=ga:country");
                query.Add(country);

                // Apply overtime
                this.SetOverTime(query, overtime);

                var tC = new ReportTable("Google Analytics Report - {0}"
                    .Fmt(country.Name));
                tC.CellValue = country.Name;


                ReportTable p = null, s = null;
                ReportTable temp1, temp2;
                // When the download fails, p stays null and the loop continues below. That country
                // then yields no table and adds nothing to the aggregates.
                if (this.DownloadTables(query.ToString(), out temp1, out temp2, tC.TableName))
                {
                    p = MergeTables(p, temp1);
                    s = MergeTables(s, temp2);

                    var tC1 = new ReportTable("Primary: Google Analytics Report - {0}"
                        .Fmt(country.Name));
                    tC1.CellValue = country.Name;

                    var tC2 = new ReportTable("Split: Google Analytics Report - {0}"
                        .Fmt(country.Name));
                    tC2.CellValue = country.Name;

                    tC1.AddRows(GetRows(temp1));
                    if (tC1.Rows.Count > 0)
                        tC1.AddGrandTotalRow();

                    tC2.AddRows(GetRows(temp2));
                    if (tC2.Rows.Count > 0)
                        tC2.AddGrandTotalRow();

                    // Without intermediate tables, primary and split rows go into tC in one call.
                    // With them, tC holds the primary rows, an optional splitter row and then the
                    // split rows, in that order.
                    if (!this.IncludeIntermediateTables)
                        tC.AddRows(temp1, temp2);
                    else
                    {
                        tC.AddRows(temp1);
                        // Add splitter row
                        if (this.IncludeSplitterRow)
                        {
                            // EstimatedData is given a fresh table with tC's columns before
                            // AddSplitterRow runs.
                            tC.EstimatedData = new ReportTable("Split Dates");
                            tC.EstimatedData.AddColumns(tC);
                            this.AddSplitterRow(tC, "Start of next period");
                        }

                        tC.AddRows(temp2);
                    }
                    tC.AddGrandTotalRow();

                }
                if (p == null)
                    continue;

                if (p.Rows.Count > 0)
                {
                    // rest1 is built by CreateRow from the country's primary and split tables.
                    var rest1 = CreateRow("ROP: {0}".Fmt(country.Name), p, s);

                    // Add total of rest-of-Norway's data to all-norway data
                    if (ropmode == RestOfMode.Combined)
                    {
                        // In combined mode, a single Norway row is created in each aggregate on
                        // the first country. The Visits and Pages visited of each country's rest1
                        // are then added into row 0 of both aggregates.
                        if (aggr1.Rows.Count == 0 && aggr2.Rows.Count == 0)
                        {
                            var dr = aggr1.Rows.Add();
                            dr["Area name"] = "Norway";
                            var dr2 = aggr2.Rows.Add();
                            dr2["Area name"] = "Norway";
                        }

                        if (p.Rows.Count > 0)
                        {
                            var all = aggr1.Rows[0];
                            all["Visits"] = (int)all["Visits"] + rest1.Get<int>("Visits");
                            all["Pages visited"] = (int)all["Pages visited"] + rest1.Get<int>("Pages visited");
                        }

                        if (s.Rows.Count > 0)
                        {
                            var all = aggr2.Rows[0];
                            all["Visits"] = (int)all["Visits"] + rest1.Get<int>("Visits");
                            all["Pages visited"] = (int)all["Pages visited"] + rest1.Get<int>("Pages visited");
                        }
                    }

                    // In single mode, each country's rest1 row goes into aggr1, and a blank row
                    // goes into aggr2 so both aggregates keep the same row count.
                    if (ropmode == RestOfMode.Single)
                    {
                        aggr1.Rows.Add(rest1);
                        aggr2.Rows.Add();
                    }
                }

                // The country table is yielded even when the primary table has no rows.
                yield return tC;
            }

            var all1 = new ReportTable("Overall Google Analytics Report");
            // Without intermediate tables, both aggregates are yielded as one overall table. A
            // combined table with only one row gets no grand total, since that total would just
            // repeat the row.
            if (!this.IncludeIntermediateTables)
            {
                all1.AddRows(aggr1, aggr2);
                if (ropmode == RestOfMode.Combined && all1.Rows.Count == 1)
                    all1.AllowedToAddGrandTotalRow = false;
                all1.AddGrandTotalRow();

                yield return all1;
                yield break;
            }

            // Add total row to first table
            aggr1.AddGrandTotalRow();
            yield return aggr1;

            // Add splitter row
            if (this.IncludeSplitterRow)
            {
                aggr2.EstimatedData = new ReportTable("Aggregated Split Dates");
                aggr2.EstimatedData.AddColumns(aggr2);
                this.AddSplitterRow(aggr2, "Start of next period");
            }

            // Add total row to second table
            aggr2.AllowedToAddGrandTotalRow = true;
            aggr2.AddGrandTotalRow();

            yield return aggr2;
        }

        protected IEnumerable<ReportTable> DownloadGeographicAreasDataForTimer(
            QueryBuilder source, OverTime overtime, RestOfMode ropmode)
        {
            // Passing null metrics leaves the source query's own metrics in place.
            return DownloadGeographicAreasDataForTimer(source, overtime, ropmode, (IEnumerable<string>)null);
        }

        /// <summary>
        /// Works like the medium version, but the one source query stands in for the list of
        /// countries. Its single country table is yielded even when the download fails.
        /// </summary>
        protected IEnumerable<ReportTable> DownloadGeographicAreasDataForTimer(
            QueryBuilder source, OverTime overtime, RestOfMode ropmode, IEnumerable<string> metrics)
        {
            // First, fetch country data
            // Build query

            var aggr1 = new ReportTable("Primary Overall Google Analytics Report");
            var aggr2 = new ReportTable("Split-Period Overall Google Analytics Report");


            // country refers to the caller's own QueryBuilder, so the SetMetrics call below
            // changes that object.
            var country = source;

            // override metrics
            if (metrics != null)
            {
                var m = metrics;
                country.SetMetrics(m);
            }

            QueryBuilder query = new QueryBuilder("dimensions=ga:country", "sort=ga:country");
            query.Add(country);

            // Apply overtime
            this.SetOverTime(query, overtime);

            var tC = new ReportTable("Google Analytics Report - {0}"
                .Fmt(country.Name));
            tC.CellValue = country.Name;

            ReportTable p = null, s = null;
            ReportTable temp1, temp2;
            if (this.DownloadTables(query.ToString(), out temp1, out temp2, tC.TableName))
            {
                p = MergeTables(p, temp1);
                s = MergeTables(s, temp2);

                var tC1 = new ReportTable("Primary: Google Analytics Report - {0}"
                    .Fmt(country.Name));
                tC1.CellValue = country.Name;

                var tC2 = new ReportTable("Split: Google Analytics Report - {0}"
                    .Fmt(country.Name));
                tC2.CellValue = country.Name;

                tC1.AddRows(GetRows(temp1));
                if (tC1.Rows.Count > 0)
                    tC1.AddGrandTotalRow();

                tC2.AddRows(GetRows(temp2));
                if (tC2.Rows.Count > 0)
                    tC2.AddGrandTotalRow();

                if (!this.IncludeIntermediateTables)
                    tC.AddRows(temp1, temp2);
                else
                {
                    tC.AddRows(temp1);
                    // Add splitter row
                    if (this.IncludeSplitterRow)
                    {
                        tC.EstimatedData = new ReportTable("Split Dates");
                        tC.EstimatedData.AddColumns(tC);
                        this.AddSplitterRow(tC, "Start of next period");
                    }

                    tC.AddRows(temp2);
                }
                tC.AddGrandTotalRow();

            }
            // Aggregates are updated only after a successful download. The aggregate tables are
            // still yielded afterwards.
            if (p != null)
            {
                if (p.Rows.Count > 0)
                {
                    var rest1 = CreateRow("ROP: {0}".Fmt(country.Name), p, s);

                    // Add total of rest-of-Norway's data to all-norway data
                    if (ropmode == RestOfMode.Combined)
                    {
                        if (aggr1.Rows.Count == 0 && aggr2.Rows.Count == 0)
                        {
                            var dr = aggr1.Rows.Add();
                            dr["Area name"] = "Norway";
                            var dr2 = aggr2.Rows.Add();
                            dr2["Area name"] = "Norway";
                        }

                        if (p.Rows.Count > 0)
                        {
                            var all = aggr1.Rows[0];
                            all["Visits"] = (int)all["Visits"] + rest1.Get<int>("Visits");
                            all["Pages visited"] = (int)all["Pages visited"] + rest1.Get<int>("Pages visited");
                        }

                        if (s.Rows.Count > 0)
                        {
                            var all = aggr2.Rows[0];
                            all["Visits"] = (int)all["Visits"] + rest1.Get<int>("Visits");
                            all["Pages visited"] = (int)all["Pages visited"] + rest1.Get<int>("Pages visited");
                        }
                    }

                    if (ropmode == RestOfMode.Single)
                    {
                        aggr1.Rows.Add(rest1);
                        aggr2.Rows.Add();
                    }
                }
            }

            yield return tC;

            var all1 = new ReportTable("Overall Google Analytics Report");
            if (!this.IncludeIntermediateTables)
            {
                all1.AddRows(aggr1, aggr2);
                if (ropmode == RestOfMode.Combined && all1.Rows.Count == 1)
                    all1.AllowedToAddGrandTotalRow = false;
                all1.AddGrandTotalRow();

                yield return all1;
                yield break;
            }

            // Add total row to first table
            aggr1.AddGrandTotalRow();
            yield return aggr1;

            // Add splitter row
            if (this.IncludeSplitterRow)
            {
                aggr2.EstimatedData = new ReportTable("Aggregated Split Dates");
                aggr2.EstimatedData.AddColumns(aggr2);
                this.AddSplitterRow(aggr2, "Start of next period");
            }
            // Add total row to second table
            aggr2.AllowedToAddGrandTotalRow = true;
            aggr2.AddGrandTotalRow();

            yield return aggr2;
        }

        // Country, Visits, Pages visited
        protected bool DownloadGeographicAreasData()
        {
            // Results are cached in _mGeoTables, so later calls return true without downloading
            // again.
            if (this._mGeoTables != null)
                return true;

            // Build query
            _mGeoTables = DownloadGeographicAreasDataFor(null, OverTime.PeriodAndSplitOverTime, new string[] { "ga:visits" });

            // Returns false only when the download call gave back null.
            if (this._mGeoTables == null)
                return false;

            return true;
        }

        #endregion Protected Methods

        //end
    }
}
