namespace BELRIDOR.WebAnalyticsLibrary
{
    using BELRIDOR.ChartLibrary;
    using BELRIDOR.FoundationLibrary;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// The members of ReportComposerBase that its other partial files call and none of them holds:
    /// the composition of a whole report, the downloads shared by the sections, and the helpers
    /// that match rows to the report's times, media and splits.
    /// </summary>
    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T : WebAnalyticsFile
    {
        #region Report

        /// <summary>
        /// Composes the whole report: prolog, table of contents and parameters, the sections of
        /// ComposeReport1, the raw and overflow tables, the epilog and the section timing; then saves
        /// it to the writer's target.
        /// </summary>
        public void ComposeReport()
        {
            StartTime = DateTime.Now;
            ExecContext.SetProgress(0, GetSectionCount());

            _mTimeRangeIntervals = AnalyticsFile.GetTimeRangeTimes(out _mDidRemoveWeek53);

            AddProlog();
            if (AnalyticsFile.IncludeToc && ReportType != ReportType.PowerPoint && ReportType != ReportType.Spreadsheet)
                Writer.InsertTocSection();
            AddParameters();

            ComposeReport1();
            StopSectionTime();

            AddRawTables();
            AddBadTables();
            BadTableCount = _mRawTables.Count(p => !p.IsCombined && p.DataRows.Count() >= AnalyticsFile.MaxResults);

            EndTime = DateTime.Now;
            ComposeTime = EndTime - StartTime;

            AddEpilog();
            AddSectionTimes();

            Writer.Save();
        }

        /// <summary>
        /// The title page of the report.
        /// </summary>
        protected virtual void AddProlog()
        {
            if (!AnalyticsFile.IncludeProlog) return;

            if (ReportType == ReportType.Spreadsheet)
                OpenTitleSlide(1, "Report");
            else
                OpenTitleSlide(1, "TELDEDOR Report");

            Writer.OpenSection();
            Writer.SetColumns("200px");
            if (AnalyticsFile.IncludeWebSiteAddress)
                Writer.AddTabularParagraph("Web site".Colon(), AnalyticsFile.UIWebSiteAddress);
            Writer.AddTabularParagraph("Profile".Colon(), AnalyticsFile.Feed);
            Writer.AddParagraph("");
            Writer.CloseSection();
            Writer.SetBody();
        }

        /// <summary>
        /// The number of the section being composed ("1.1", ...), set by OpenSectionSlide.
        /// </summary>
        protected string CurrentSection { get; set; }

        /// <summary>
        /// True once the "Report" sheet of a spreadsheet report has its heading.
        /// </summary>
        protected bool AddedReportSection { get; set; }

        /// <summary>
        /// A spreadsheet report that carries its round-trip information (the parameters with the
        /// Backend and every table, so that it can be read back as a ReportSheet).
        /// </summary>
        protected bool IncludeSpreadsheetReportSlide
        {
            get { return ReportType == ReportType.Spreadsheet && AnalyticsFile.IncludeSpreadsheetRoundtripInfo; }
        }

        protected bool IncludeIntermediateTables
        {
            get { return AnalyticsFile.IncludeIntermediateTables; }
        }

        protected bool IncludeAllIntermediateTables
        {
            get { return AnalyticsFile.IncludeAllIntermediateTables; }
        }

        /// <summary>
        /// Whether a table holding the rows of both periods marks where the split period starts.
        /// </summary>
        protected bool IncludeSplitterRow
        {
            get { return AnalyticsFile.HasTimeSplit; }
        }

        /// <summary>
        /// The visit types the sections break visits down into (the names of GetTimesOfVisits).
        /// </summary>
        public virtual IEnumerable<string> VisitTypes
        {
            get { return GetTimesOfVisits().Select(p => p.Name); }
        }

        protected string GetVisitTypesWidth(string visitType)
        {
            return VisitTypesColumnWidth;
        }

        #endregion

        #region Downloads

        protected ReportTable DownloadTable(string query, string name)
        {
            return DownloadTable(query, name, null, null);
        }

        /// <summary>
        /// Downloads a table through the data feed and keeps it among the report's raw tables;
        /// tag (a medium, geographic dimension or query name) goes to its SourceTag.
        /// </summary>
        protected ReportTable DownloadTable(string query, string name, string longname, string tag)
        {
            var table = DataFeed.DownloadDataTable(query, name, longname);
            if (table == null)
                return null;

            if (tag != null)
                table.SourceTag = tag;
            _mRawTables.Add(table);
            return table;
        }

        /// <summary>
        /// When the split period lies inside the report period, the base period has a second part
        /// after the split (SecondaryComputedDateSpan): downloads the table's query for it and adds
        /// its rows to the table.
        /// </summary>
        protected void DownloadAndAddSecondaryDateRange(ReportTable table)
        {
            if (table == null || !AnalyticsFile.HasTimeSplit)
                return;

            var secondary = AnalyticsFile.SecondaryComputedDateSpan;
            if (secondary == null)
                return;

            var qb = new QueryBuilder(table.SourceQuery);
            qb.StartDate = secondary.Start;
            qb.EndDate = secondary.End;

            var more = DownloadTable(qb.ToString(), table.TableName, table.LongTableName, table.SourceTag);
            if (more != null)
                table.Append(more);
        }

        /// <summary>
        /// Appends the rows of table to merged (or starts it with table).
        /// </summary>
        protected ReportTable MergeTables(ReportTable merged, ReportTable table)
        {
            if (merged == null)
                return table;
            if (table != null)
                merged.Append(table);
            return merged;
        }

        /// <summary>
        /// A row summing up the visits and pageviews of the base and split tables of an area.
        /// </summary>
        protected DataRow CreateRow(string label, ReportTable p, ReportTable s)
        {
            var dt = new DataTable(label);
            dt.Columns.Add("Area name", typeof(string));
            dt.Columns.Add("Visits", typeof(int));
            dt.Columns.Add("Pages visited", typeof(int));

            var row = dt.NewRow();
            row["Area name"] = label;
            row["Visits"] = SumOf(p, "ga:visits") + SumOf(s, "ga:visits");
            row["Pages visited"] = SumOf(p, "ga:pageviews") + SumOf(s, "ga:pageviews");
            return row;
        }

        static int SumOf(ReportTable table, string column)
        {
            if (table == null || !table.Columns.Contains(column))
                return 0;
            return table.DataRows.Sum(r => r.Get<int>(column));
        }

        /// <summary>
        /// The title of the page (its most viewed ga:pageTitle); a category's own name.
        /// </summary>
        protected string DownloadTitle(QueryPath path)
        {
            if (path.PathType != QueryPath.Type.Page)
                return path.ToString();

            var q = GetRawQueryWithTotalDates("");
            q.SetSingleDimension("ga:pageTitle");
            q.SetMetrics("ga:pageviews");
            q.SetQueryPathFilter(path);
            q.SetSort(SortOrder.Descending, "ga:pageviews");
            q.MaxResults = 1;

            var table = DownloadTable(q.ToString(), "Page title", "Page title - {0}".Fmt(path), null);
            var row = table == null ? null : table.DataRows.FirstOrDefault();
            if (row == null)
                return path.ToString();
            return row.Field<string>("ga:pageTitle");
        }

        /// <summary>
        /// The pageviews and visits of a page or category over the report's dates, with its title
        /// in Properties["ga:pageTitle"].
        /// </summary>
        protected ReportTable DownloadPage(QueryPath path)
        {
            var q = GetRawQueryWithDates("");
            q.SetMetrics("ga:pageviews", "ga:visits");
            q.SetQueryPathFilter(path);

            var table = DownloadTable(q.ToString(), path.ToString(), "Page - {0}".Fmt(path), null);
            table.Properties["ga:pageTitle"] = DownloadTitle(path);
            return table;
        }

        /// <summary>
        /// The pageviews and visits of a page or category (of all pages when path is null) per
        /// time of the report (see MatchesTime).
        /// </summary>
        protected ReportTable DownloadPageOverTime(QueryPath path)
        {
            var q = GetRawQueryWithTotalDates("");
            AddTimeDimensions(q);
            q.SetMetrics("ga:pageviews", "ga:visits");
            if (path != null)
                q.SetQueryPathFilter(path);

            var name = path == null ? "ALL" : path.ToString();
            return DownloadTable(q.ToString(), name, "Page over time - {0}".Fmt(name), null);
        }

        /// <summary>
        /// The new, returning and all visits over time (and of the split), by name.
        /// </summary>
        protected bool DownloadVisitorsOverTimeData()
        {
            if (_mVisitorsOverTime != null)
                return _mVisitorsOverTime.Tables.Count() > 0;

            _mVisitorsOverTime = new ReportTableSet();
            _mVisitorsOverTimeSplit = new ReportTableSet();

            foreach (var name in new[] { "NewVisitors", "ReturningVisitors", "AllVisitors" })
            {
                var qb = GetRawQueryWithTotalDates("metrics=ga:visits");
                AddTimeDimensions(qb);
                AddTimeDimensionsForStatistics(qb);
                if (name == "NewVisitors")
                    qb.AddFilter("ga:visitorType", Op.Equals, "New Visitor");
                else if (name == "ReturningVisitors")
                    qb.AddFilter("ga:visitorType", Op.Equals, "Returning Visitor");

                ReportTable src, split;
                if (!DownloadTables(qb.ToString(), out src, out split, name))
                    return false;

                _mVisitorsOverTime.Add(name, src);
                if (split != null)
                    _mVisitorsOverTimeSplit.Add(name, split);
            }
            return true;
        }

        #endregion

        #region Rows

        /// <summary>
        /// The time of the report (as GetTimeRangeTimes names it: "20090105", "2009:02" for a week
        /// or month, "2009") a row of a table with the report's time dimensions belongs to.
        /// </summary>
        protected bool MatchesTime(DataRow row, string time)
        {
            var cols = row.Table.Columns;
            switch (AnalyticsFile.GranularityType)
            {
                case GranularityType.Day:
                    return cols.Contains("ga:date") && row.Get<string>("ga:date") == time;
                case GranularityType.Week:
                    return cols.Contains("ga:year") && cols.Contains("ga:week")
                        && "{0}:{1}".Fmt(row.Get<string>("ga:year"), row.Get<string>("ga:week").PadLeft(2, '0')) == time;
                case GranularityType.Month:
                    return cols.Contains("ga:year") && cols.Contains("ga:month")
                        && "{0}:{1}".Fmt(row.Get<string>("ga:year"), row.Get<string>("ga:month").PadLeft(2, '0')) == time;
                case GranularityType.Year:
                    return cols.Contains("ga:year") && row.Get<string>("ga:year") == time;
            }
            return false;
        }

        /// <summary>
        /// Whether the day of a row (its ga:date) lies in the time of the report named time.
        /// </summary>
        protected bool DoesDayMatchLongMonth(DataRow row, string time)
        {
            var date = row.Get<string>("ga:date").GetDateTimeValue();
            if (date == null)
                return false;

            var start = AnalyticsFile.GetFirstDayOfLongTime(time);
            var end = AnalyticsFile.GranularityType == GranularityType.Week ? start.AddDays(6) : AnalyticsFile.EndOfGranularity(start);
            return date.Value.Date >= start.Date && date.Value.Date <= end.Date;
        }

        protected bool HasWeekday(string date, DayOfWeek day)
        {
            var d = date.GetDateTimeValue();
            return d != null && d.Value.DayOfWeek == day;
        }

        /// <summary>
        /// Whether a row (with the ga:medium dimension) belongs to the medium; "ROS" holds the media
        /// not selected in the analytics file.
        /// </summary>
        protected bool HasMedium(DataRow row, QueryMedium medium)
        {
            var m = row.Get<string>("ga:medium");
            if (medium.Name == "ROS")
                return !medium.SelectedMedia.Contains(m);
            return m == medium.Name;
        }

        /// <summary>
        /// Indents the label of a row that stands under a heading row of the same table.
        /// </summary>
        protected void IndentLabel(DataRow row, string column)
        {
            row[column] = "\u00A0\u00A0\u00A0\u00A0" + row[column];
        }

        /// <summary>
        /// Marks where the split period starts: a heading row before the next row added.
        /// </summary>
        protected void AddSplitterRow(ReportTable table, string text)
        {
            table.RowSectionHeaders[table.Rows.Count] = text;
        }

        #endregion

        #region Tables and charts

        /// <summary>
        /// Gives the rows whose label is a time of the report (see GetTimeRangeTimes) a readable
        /// chart label: the date, the week's first day, the month or the year.
        /// </summary>
        protected void PrepareChartLabels(ReportTable table)
        {
            if (table.LabelsColumn == null || !table.Columns.Contains(table.LabelsColumn) || _mTimeRangeIntervals == null)
                return;

            foreach (var row in table.ProperDataRows)
            {
                var time = row[table.LabelsColumn] as string;
                if (time == null || !_mTimeRangeIntervals.Contains(time))
                    continue;

                var start = AnalyticsFile.GetFirstDayOfLongTime(time);
                string label;
                switch (AnalyticsFile.GranularityType)
                {
                    case GranularityType.Month:
                        label = start.ToString("MMM yyyy");
                        break;
                    case GranularityType.Year:
                        label = start.ToString("yyyy");
                        break;
                    default:
                        label = start.ToString("d MMM yyyy");
                        break;
                }
                table.AcquireCellStyle(table.LabelsColumn, row).Label = label;
            }
        }

        /// <summary>
        /// Names the standard Visits and Split columns (and chart series) after the report's base and split.
        /// </summary>
        protected void SetStandardSplitHeaders(ReportTable table)
        {
            if (!AnalyticsFile.HasSplit)
                return;

            var baseName = AnalyticsFile.UIBaseHeader;
            var splitName = AnalyticsFile.UISplitHeader;

            if (table.Columns.Contains("Visits%"))
            {
                table.ColumnHeaders["Visits%"] = ToPercent(baseName);
                table.DataSerieTitles["Visits%"] = baseName;
            }
            if (table.Columns.Contains("Split%"))
            {
                table.ColumnHeaders["Split%"] = ToPercent(splitName);
                table.DataSerieTitles["Split%"] = splitName;
            }
            if (table.Columns.Contains("Visits"))
                table.ColumnHeaders["Visits"] = ToCount(baseName);
            if (table.Columns.Contains("Split"))
                table.ColumnHeaders["Split"] = ToCount(splitName);
        }

        /// <summary>
        /// The table of the categories' numbers: "Category 1" is the first category path, and so on.
        /// </summary>
        protected void AddCategoryLegend(string title)
        {
            var legend = new ReportTable(title);
            if (!LoadSheetTable(legend))
            {
                legend.AddLabelsColumn<string>("Category", "Category", "100px");
                legend.AddDataColumn<string>("Path", "Path", "300px");

                int index = 1;
                foreach (QueryPath path in AnalyticsFile.PageCategoryPaths)
                {
                    var row = legend.Rows.Add();
                    row["Category"] = "Category {0}".Fmt(index);
                    row["Path"] = path.ToString();
                    index++;
                }
            }

            if (UnsupportedReportSheetTable)
                return;

            AddSlideTable(legend, false);
        }

        /// <summary>
        /// The visits per geographic area (the dim column of data and split), as a table and a chart.
        /// </summary>
        protected void AddGeo(ReportTable data, ReportTable split, string title, string dimUI, string dim, CustomChart.ChartType chartType)
        {
            const string dataColumn = "ga:visits";
            const string dimCol = "Area";

            var vtable = new ReportTable(title);
            if (!LoadSheetTable(vtable))
            {
                var visits = new Dictionary<string, int>();
                var splitVisits = new Dictionary<string, int>();
                var areas = new List<string>();

                foreach (var row in data.DataRows)
                {
                    var value = row.Field<string>(dim);
                    if (value.IsNull()) continue;
                    visits[value] = row.Field<int>(dataColumn);
                    if (!areas.Contains(value)) areas.Add(value);
                }

                if (split != null)
                {
                    foreach (var row in split.DataRows)
                    {
                        var value = row.Field<string>(dim);
                        if (value.IsNull()) continue;
                        splitVisits[value] = row.Field<int>(dataColumn);
                        if (!areas.Contains(value)) areas.Add(value);
                    }
                }

                vtable.DefaultColumnWidth = "60px";
                vtable.AddRankingColumn();
                vtable.AddDataColumn<string>(dimCol, dimUI, "200px");
                vtable.AddDataColumn<double>("Visits%", VisitsPercentLabel, "60px");
                if (split != null)
                    vtable.AddDataColumn<double>("Split%", SplitPercentLabel, "60px");
                vtable.AddDataColumn<int>("Visits", VisitsLabel, "60px");
                if (split != null)
                    vtable.AddDataColumn<int>("Split", SplitLabel, "60px");

                SetStandardSplitHeaders(vtable);

                foreach (var area in areas)
                {
                    var row = vtable.Rows.Add();
                    row[dimCol] = area;
                    row["Visits"] = visits.ContainsKey(area) ? visits[area] : 0;
                    if (split != null)
                        row["Split"] = splitVisits.ContainsKey(area) ? splitVisits[area] : 0;
                }

                vtable.Sort("Visits DESC, {0}".Fmt(dimCol));
                vtable.SetRankingColumn();
                vtable.SetPercentColumn(vtable.Columns["Visits"], "Visits%");
                if (split != null)
                    vtable.SetPercentColumn(vtable.Columns["Split"], "Split%");

                vtable.TotalRowLabelColumn = dimCol;
                vtable.AddGrandTotalRow();
                vtable.MaxOutputCount = Math.Min(vtable.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
            }

            if (UnsupportedReportSheetTable)
                return;

            var series = new StringList();
            series.Add("Visits%");
            if (vtable.Columns.Contains("Split%"))
                series.Add("Split%");

            var chart = new CustomChart();
            chart.MaxDataCount = vtable.MaxOutputCount;
            chart.DataAxisTitle = "Visits (in %)";
            chart.DataAxisMinimum = 0;
            chart.DataAxisMaximum = 100;
            chart.Type = chartType;
            chart.LabelsColumn = chartType == CustomChart.ChartType.Bar || series.Count <= 8 ? dimCol : "Ranking";
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.Series = series;
            chart.SerieTitles = vtable.DataSerieTitles;
            chart.DataTable = vtable;

            AddChart(chart, ChartSuffix.SplitInfo);
            AddSlideTable(vtable);
        }

        protected void AddContinents(string section)
        {
            if (!AnalyticsFile.IncludeSectionContinents)
                return;

            OpenSectionSlide("{0} Continents".Fmt(section));

            if (AnalyticsFile.ReportSheet == null && !DownloadContinentsData())
                return;

            AddGeo(_mContinents, _mContinentsForSplit, "Continents", "Continent", "ga:continent", AnalyticsFile.ContinentsComputedChartType);
        }

        bool DownloadContinentsData()
        {
            if (_mContinents != null)
                return true;

            var qb = new QueryBuilder("dimensions=ga:continent&metrics=ga:visits");

            ReportTable table, tablesplit;
            DownloadTablesForGeoSections(qb.ToString(), out table, out tablesplit, "Continents");

            _mContinents = table;
            _mContinentsForSplit = tablesplit;

            return _mContinents != null;
        }

        protected void AddOperatingSystemVersions(string section)
        {
            if (!AnalyticsFile.IncludeSectionOperatingSystemVersions) return;

            AddStandardVisitsTable(section, "Operating system versions", "OperatingSystemVersion", "Operating System Version", "ga:operatingSystemVersion");
        }

        #endregion
    }
}
