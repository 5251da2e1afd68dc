/*
 * Composes a web analytics report. ComposeReport runs the whole job in a fixed order: prolog,
 * optional table of contents, parameters, the subclass's own sections through ComposeReport1, then
 * raw and bad tables, epilog and section times, and finally Writer.Save. Every successful
 * DownloadTable call is recorded in _mRawTables, which BadTableCount is computed from. Some
 * downloads are cached in fields (_mVisitorsOverTime, _mContinents) so that later sections reuse
 * them. The row helpers test rows against time labels, weekdays and media, and the table helpers
 * build ranked geo tables with charts, skipping the build whenever LoadSheetTable has already
 * filled the table.
 */
namespace BELRIDOR.WebAnalyticsLibrary
{
    using BELRIDOR.ChartLibrary;
    using BELRIDOR.FoundationLibrary;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T : WebAnalyticsFile
    {
        #region Report

        /// <summary>
        /// The order of these steps matters: _mTimeRangeIntervals must be set before the sections
        /// run because PrepareChartLabels reads it. ComposeTime is taken after the bad tables but
        /// before the epilog, section times and Save, so those three are not counted in it.
        /// </summary>
        public void ComposeReport()
        {
            StartTime = DateTime.Now;
            // Progress starts at 0 out of GetSectionCount() steps.
            ExecContext.SetProgress(0, GetSectionCount());

            // While _mTimeRangeIntervals is still null, PrepareChartLabels leaves every label
            // unchanged.
            _mTimeRangeIntervals = AnalyticsFile.GetTimeRangeTimes(out _mDidRemoveWeek53);

            AddProlog();
            // PowerPoint and spreadsheet reports never get a table of contents, even when
            // IncludeToc is set.
            if (AnalyticsFile.IncludeToc && ReportType != ReportType.PowerPoint && ReportType != ReportType.Spreadsheet)
                Writer.InsertTocSection();
            AddParameters();

            ComposeReport1();
            StopSectionTime();

            AddRawTables();
            AddBadTables();
            // This counts uncombined downloaded tables whose row count reached MaxResults. For
            // example, with MaxResults 1000, a table of 1000 rows counts and one of 999 does not.
            BadTableCount = _mRawTables.Count(p => !p.IsCombined && p.DataRows.Count() >= AnalyticsFile.MaxResults);

            EndTime = DateTime.Now;
            ComposeTime = EndTime - StartTime;

            AddEpilog();
            AddSectionTimes();

            // Saving comes last, so the epilog and section times are part of the saved output.
            Writer.Save();
        }

        /// <summary>
        /// The prolog is skipped entirely when IncludeProlog is off. Spreadsheets get a different
        /// title slide text. The section uses one 200px column, adds the web site row only when
        /// IncludeWebSiteAddress is set, and always adds the profile row and an empty paragraph
        /// before SetBody.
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

        protected string CurrentSection { get; set; }

        protected bool AddedReportSection { get; set; }

        /// <summary>
        /// This is true only for spreadsheet reports that also have round-trip info enabled.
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
        /// Splitter rows follow the time split setting only, not other kinds of split.
        /// </summary>
        protected bool IncludeSplitterRow
        {
            get { return AnalyticsFile.HasTimeSplit; }
        }

        public virtual IEnumerable<string> VisitTypes
        {
            get { return GetTimesOfVisits().Select(p => p.Name); }
        }

        /// <summary>
        /// The visitType argument is ignored, so every visit type gets the same
        /// VisitTypesColumnWidth.
        /// </summary>
        protected string GetVisitTypesWidth(string visitType)
        {
            return VisitTypesColumnWidth;
        }

        #endregion

        #region Downloads

        /// <summary>
        /// A shorthand that downloads with no long name and no source tag.
        /// </summary>
        protected ReportTable DownloadTable(string query, string name)
        {
            return DownloadTable(query, name, null, null);
        }

        /// <summary>
        /// When DataFeed returns null, nothing is recorded and null is passed on. Otherwise the tag
        /// is set only when one is given, and the table is added to _mRawTables, so it counts
        /// toward BadTableCount.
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
        /// This does nothing without a time split or a secondary computed span. It re-runs the
        /// table's own source query with the secondary dates and appends the resulting rows to the
        /// table. The extra download is also recorded in _mRawTables under the same names.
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
        /// The first non-null table becomes the accumulator and later ones are appended to it. For
        /// example, MergeTables(null, a) returns a, and MergeTables(a, null) returns a unchanged.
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
        /// The row is created with NewRow on a fresh table named after the label but is not added
        /// to dt.Rows, so the caller receives a detached row. For example, if p has visits 10 and 5
        /// and s is null, Visits becomes 15.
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

        /// <summary>
        /// A null table or a missing column counts as 0 rather than failing.
        /// </summary>
        static int SumOf(ReportTable table, string column)
        {
            if (table == null || !table.Columns.Contains(column))
                return 0;
            return table.DataRows.Sum(r => r.Get<int>(column));
        }

        /// <summary>
        /// Non-page paths use their own text as the title. For a page, the query asks for only the
        /// most-viewed ga:pageTitle over the total dates (MaxResults 1). If the download fails or
        /// returns no row, the path text is used instead.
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
        /// Each page costs two downloads, the page's metrics and then its title. The title is
        /// stored in Properties["ga:pageTitle"] only when the first download succeeds.
        /// </summary>
        protected ReportTable DownloadPage(QueryPath path)
        {
            var q = GetRawQueryWithDates("");
            q.SetMetrics("ga:pageviews", "ga:visits");
            q.SetQueryPathFilter(path);

            var table = DownloadTable(q.ToString(), path.ToString(), "Page - {0}".Fmt(path), null);
            if (table == null)
                return null;
            table.Properties["ga:pageTitle"] = DownloadTitle(path);
            return table;
        }

        /// <summary>
        /// A null path means no path filter, and the table is then named "ALL".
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
        /// After the first call the sets are cached. Later calls do not download again and only
        /// report whether any table was stored.
        /// </summary>
        protected bool DownloadVisitorsOverTimeData()
        {
            if (_mVisitorsOverTime != null)
                return _mVisitorsOverTime.Tables.Count() > 0;

            _mVisitorsOverTime = new ReportTableSet();
            _mVisitorsOverTimeSplit = new ReportTableSet();

            // NewVisitors and ReturningVisitors are filtered on ga:visitorType, while AllVisitors
            // has no visitor filter.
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
                // On the first failed download the method returns false at once, leaving the sets
                // holding only the names already added.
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
        /// The row's time label is rebuilt for the file's granularity and compared with the given
        /// time. Week and month numbers are padded to two digits, so year y with ga:week "7"
        /// matches "y:07". A missing column or an unlisted granularity gives false.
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
        /// An unparsable ga:date gives false. Weeks span start to start plus 6 days, and other
        /// granularities end at EndOfGranularity(start). Both ends are inclusive and the times of
        /// day are ignored.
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

        /// <summary>
        /// An unparsable date never matches any weekday.
        /// </summary>
        protected bool HasWeekday(string date, DayOfWeek day)
        {
            var d = date.GetDateTimeValue();
            return d != null && d.Value.DayOfWeek == day;
        }

        /// <summary>
        /// "ROS" matches any medium not among the file's selected media. For example, with organic
        /// and referral selected, a cpc row matches ROS and an organic row does not.
        /// </summary>
        protected bool HasMedium(DataRow row, QueryMedium medium)
        {
            var m = row.Get<string>("ga:medium");
            if (medium.Name == "ROS")
                return !medium.SelectedMedia.Contains(m);
            return m == medium.Name;
        }

        /// <summary>
        /// Prefixes four non-breaking spaces (U+00A0) to the cell's current value.
        /// </summary>
        protected void IndentLabel(DataRow row, string column)
        {
            row[column] = "\u00A0\u00A0\u00A0\u00A0" + row[column];
        }

        /// <summary>
        /// The header is keyed by the current row count, which is the index the next added row will
        /// get. For example, on a table of 3 rows it sits above the fourth.
        /// </summary>
        protected void AddSplitterRow(ReportTable table, string text)
        {
            table.RowSectionHeaders[table.Rows.Count] = text;
        }

        #endregion

        #region Tables and charts

        /// <summary>
        /// Only the cell style's Label is changed, and the raw time value in the row stays intact.
        /// Rows whose value is not a known time of the range are skipped. Day and week
        /// granularities use the "d MMM yyyy" form.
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
        /// Without a split this does nothing. Percent columns get both a header and a series title,
        /// while count columns only get a header.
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
        /// When the sheet does not supply the table, the legend numbers the category paths from 1,
        /// so three paths give Category 1 to Category 3.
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

            // The legend is still built or loaded before this check, but nothing is added to the
            // report.
            if (UnsupportedReportSheetTable)
                return;

            AddSlideTable(legend, false);
        }

        protected void AddGeo(ReportTable data, ReportTable split, string title, string dimUI, string dim, CustomChart.ChartType chartType)
        {
            const string dataColumn = "ga:visits";
            const string dimCol = "Area";

            var vtable = new ReportTable(title);
            // When LoadSheetTable fills vtable, the whole build below is skipped and only the
            // chart and slide steps run.
            if (!LoadSheetTable(vtable))
            {
                var visits = new Dictionary<string, int>();
                var splitVisits = new Dictionary<string, int>();
                var areas = new List<string>();

                // Rows with a null area are skipped. A repeated area keeps the last value seen,
                // and areas keeps first-seen order across both tables.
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

                // An area that appears in only one of the two tables gets 0 on the other side.
                foreach (var area in areas)
                {
                    var row = vtable.Rows.Add();
                    row[dimCol] = area;
                    row["Visits"] = visits.ContainsKey(area) ? visits[area] : 0;
                    if (split != null)
                        row["Split"] = splitVisits.ContainsKey(area) ? splitVisits[area] : 0;
                }

                // Rows are sorted by visits, largest first, with ties broken by area name. Ranking
                // is set after sorting so the ranks follow that order.
                vtable.Sort("Visits DESC, {0}".Fmt(dimCol));
                vtable.SetRankingColumn();
                vtable.SetPercentColumn(vtable.Columns["Visits"], "Visits%");
                if (split != null)
                    vtable.SetPercentColumn(vtable.Columns["Split"], "Split%");

                vtable.TotalRowLabelColumn = dimCol;
                vtable.AddGrandTotalRow();
                // The output is capped by NumberOfObservations, so 40 areas with 10 observations
                // show 10.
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
            // The data axis is fixed at 0 to 100 because the series are percentages.
            chart.DataAxisMaximum = 100;
            chart.Type = chartType;
            // Bar charts, or charts with at most 8 series, are labeled by area name; otherwise
            // they are labeled by rank.
            chart.LabelsColumn = chartType == CustomChart.ChartType.Bar || series.Count <= 8 ? dimCol : "Ranking";
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.Series = series;
            chart.SerieTitles = vtable.DataSerieTitles;
            chart.DataTable = vtable;

            AddChart(chart, ChartSuffix.SplitInfo);
            AddSlideTable(vtable);
        }

        /// <summary>
        /// The slide is opened before the download, so a failed download returns with the slide
        /// already open. With a report sheet no download is made, and AddGeo then relies on
        /// LoadSheetTable.
        /// </summary>
        protected void AddContinents(string section)
        {
            if (!AnalyticsFile.IncludeSectionContinents)
                return;

            OpenSectionSlide("{0} Continents".Fmt(section));

            if (AnalyticsFile.ReportSheet == null && !DownloadContinentsData())
                return;

            AddGeo(_mContinents, _mContinentsForSplit, "Continents", "Continent", "ga:continent", AnalyticsFile.ContinentsComputedChartType);
        }

        /// <summary>
        /// Only a successful download is cached; a failure leaves _mContinents null, so the next
        /// call tries again.
        /// </summary>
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

        /// <summary>
        /// Delegates to AddStandardVisitsTable, which handles the section's table.
        /// </summary>
        protected void AddOperatingSystemVersions(string section)
        {
            if (!AnalyticsFile.IncludeSectionOperatingSystemVersions) return;

            AddStandardVisitsTable(section, "Operating system versions", "OperatingSystemVersion", "Operating System Version", "ga:operatingSystemVersion");
        }

        #endregion
    }
}
