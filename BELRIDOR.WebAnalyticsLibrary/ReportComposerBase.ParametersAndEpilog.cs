/*
 * Writes the report's supporting sections from the settings in AnalyticsFile and from downloaded
 * visit data. These are a parameters block, a generator epilog, raw and overflow table listings, a
 * visit-count breakdown, a countries section and timer-based visit distributions. Each method
 * checks its include flag, opens a heading through Writer or an Open*Slide helper, then writes
 * rows, tables or charts between Writer.OpenSection and Writer.CloseSection. In spreadsheet
 * reports, AddParameters and AddEpilog share the AddedReportSection flag, so only whichever runs
 * first selects the "Report" section and writes a heading. Download helpers keep their results in
 * _mCountries, _mCountriesForSplit, _mTimers and _mTimersSplit, so a later call can reuse an
 * earlier fetch.
 */
namespace BELRIDOR.WebAnalyticsLibrary
{
    using BELRIDOR.ChartLibrary;
    using BELRIDOR.FoundationLibrary;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;

    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer where T : WebAnalyticsFile
    {
        /// <summary>
        /// Returns early unless IncludeSpreadsheetReportSlide or IncludeReportParameters is set.
        /// Otherwise it echoes the effective settings as label/value rows, and for spreadsheets it
        /// can add the serialized settings so the same report can be produced again.
        /// </summary>
        protected virtual void AddParameters()
        {
            WebAnalyticsFile settings = AnalyticsFile;
            string paramTitle = "Report Parameters";

            if (!this.IncludeSpreadsheetReportSlide && !AnalyticsFile.IncludeReportParameters)
            {
                return;
            }

            if (this.ReportType == ReportType.Spreadsheet)
            {
                // AddedReportSection is shared with AddEpilog: if the epilog ran first, this block
                // writes no heading of its own and its rows follow the epilog inside the same
                // "Report" section.
                if (!AddedReportSection)
                {
                    AddedReportSection = true;
                    Writer.SelectSectionNamed("Report");
                    Writer.AddHeading2(paramTitle);
                }
            }
            else if (this.ReportType == ReportType.PowerPoint || Writer.LastTitle != null)
            {
                // PowerPoint output, or any writer that already holds a title, gets a level-1
                // title slide; other writers get a plain level-2 heading.
                this.OpenTitleSlide(1, paramTitle);
            }
            else
            {
                Writer.AddHeading2(paramTitle);
            }

            Writer.OpenSection();

            // A single 200px column width is set before the label/value rows that follow.
            this.Writer.SetColumns(new string[] { "200px" });

            this.Writer.AddTabularParagraph("Report mode".Colon(), settings.UIReportMode);

            this.Writer.AddTabularParagraph("Split".Colon(), settings.UISplitMethod);

            // The "N0" format adds group separators and drops decimals, so 12345 prints as
            // "12,345" under an en-US culture.
            this.Writer.AddTabularParagraph("Number of visits for selection".Colon(), settings.SelectionVisits.ToString("N0"));

            this.Writer.AddTabularParagraph("Number of pageviews for selection".Colon(), settings.SelectionPageviews.ToString("N0"));

            // Base and split headers are only meaningful when the report compares two periods.
            if (settings.HasSplit)
            {
                this.Writer.AddTabularParagraph("Base".Colon(), settings.UIBaseHeader);

                this.Writer.AddTabularParagraph("Split".Colon(), settings.UISplitHeader);
            }

            if (settings.ApplyStatistics)
            {
                // Option flags are written as label-only rows with an empty value.
                this.Writer.AddTabularParagraph("Including Statistics", "");
            }

            if (settings.IncludeIntermediateTables)
            {
                this.Writer.AddTabularParagraph("Including Tables", "");
            }

            if (settings.IncludeDescriptions)
            {
                this.Writer.AddTabularParagraph("Including Descriptions", "");
            }

            if (settings.IncludeExplanations)
            {
                this.Writer.AddTabularParagraph("Including Explanations", "");
            }

            // The blank paragraph separates the option rows from the date and scope rows.
            this.Writer.AddParagraph("");

            // ComputedDateSpan is shown rather than the stored dates, so a relative range appears
            // as the concrete dates it resolved to.
            this.Writer.AddTabularParagraph("Start Date".Colon(), settings.ComputedDateSpan.Start.ToLongDateString());

            this.Writer.AddTabularParagraph("End Date".Colon(), settings.ComputedDateSpan.End.ToLongDateString());

            this.Writer.AddTabularParagraph("Granularity".Colon(), settings.UIGranularity);

            // "{0}{1}" simply joins the two parts, so ", ROS" is appended only when IncludeROS is
            // set; Geo(s) and Categories below follow the same pattern.
            this.Writer.AddTabularParagraph("Sources".Colon(), "{0}{1}".Fmt(settings.UIMediaWithoutROSSingleLine, settings.IncludeROS ? ", ROS" : ""));

            // AllGeos is parsed with tokens trimmed and then rendered back to text through
            // StringList.ToString.
            var allGeosArray = new StringList(settings.AllGeos, StringParseMethod.TrimTokens);

            this.Writer.AddTabularParagraph("Geo(s)".Colon(), "{0}{1}".Fmt(allGeosArray.ToString(), settings.IncludeROW ? ", ROW" : ""));

            this.Writer.AddTabularParagraph("Categories".Colon(), "{0}{1}".Fmt(settings.UIPagesSingleLine, settings.IncludeROP ? ", ROP" : ""));

            if (settings.EnablePageFilters)
            {
                this.Writer.AddTabularParagraph("Page Filters".Colon(), settings.UIPrettyPageFilters);
            }

            this.Writer.AddTabularParagraph("Number of observations".Colon(), settings.NumberOfObservations.ToString());

            this.Writer.AddTabularParagraph("Min pageviews".Colon(), settings.MinPageviews.ToString());

            this.Writer.AddParagraph("");

            // Working on a clone leaves the live settings untouched while the date fields are
            // rewritten for output.
            if (this.ReportType == ReportType.Spreadsheet && AnalyticsFile.IncludeSpreadsheetRoundtripInfo)
            {
                // Write the backend out again.
                WebAnalyticsFile settingsClone = (WebAnalyticsFile)settings.Clone();
                // The resolved start and end dates are pinned with DateRange.BetweenDates, so
                // reloading the backend reproduces this exact period instead of resolving a
                // relative range again.
                settingsClone.StartDate = settingsClone.ComputedDateSpan.Start;
                settingsClone.EndDate = settingsClone.ComputedDateSpan.End;
                settingsClone.DateRange = DateRange.BetweenDates;
                // Split dates are pinned only when a split span was computed.
                if (settingsClone.ComputedSplitSpan != null)
                {
                    settingsClone.SplitDateRange = DateRange.BetweenDates;
                    settingsClone.SplitStartDate = settingsClone.ComputedSplitSpan.Start;
                    settingsClone.SplitEndDate = settingsClone.ComputedSplitSpan.End;
                }
                Writer.AddTabularParagraph("Backend".Colon(), settingsClone.Document.ToString());
            }

            Writer.CloseSection();
            Writer.SetBody();
        }

        /// <summary>
        /// Returns unless IncludeGeneratorInfo is set. Otherwise it writes generator information
        /// and the start, end and duration of composition. Non-spreadsheet reports use a level-2
        /// title slide here, while AddParameters uses level 1.
        /// </summary>
        protected virtual void AddEpilog()
        {
            if (!this.AnalyticsFile.IncludeGeneratorInfo)
            {
                return;
            }

            string paramTitle = "TELDEDOR";

            if (this.ReportType == ReportType.Spreadsheet)
            {
                if (!AddedReportSection)
                {
                    AddedReportSection = true;
                    Writer.SelectSectionNamed("Report");
                    Writer.AddParagraph("");
                    Writer.AddHeading2(paramTitle);
                }
            }
            else
            {
                OpenTitleSlide(2, paramTitle);
            }

            Writer.OpenSection();

            this.Writer.SetColumns(new string[] { "200px" });

            // The values are wrapped in the writer's bracket markup rather than plain text.
            this.Writer.AddTabularParagraph("Powered by".Colon(), "[l]{0}[/l]".Fmt(GlobalVariables.CompanyWebSite));

            this.Writer.AddTabularParagraph("", "");

            this.Writer.AddTabularParagraph("Generation start date".Colon(), "[b]{0}[/b]".Fmt(this.StartTime));

            this.Writer.AddTabularParagraph("Generation end date".Colon(), "[b]{0}[/b]".Fmt(this.EndTime));

            this.Writer.AddTabularParagraph("Generation time".Colon(), "[b]{0}[/b]".Fmt(this.ComposeTime.ToPrettyString()));

            this.Writer.CloseSection();

            this.Writer.SetBody();

            // A trailing blank paragraph follows the body.
            this.Writer.AddParagraph("");
        }

        /// <summary>
        /// Lists every collected raw table on its own info slide after an introductory title slide.
        /// It does nothing when no raw tables were collected or when IncludeRawTables is off.
        /// </summary>
        protected void AddRawTables()
        {
            if (this._mRawTables.Count == 0)
            {
                return;
            }

            if (!this.AnalyticsFile.IncludeRawTables)
            {
                return;
            }

            this.OpenTitleSlide(1, "Raw Data Tables");

            this.Writer.OpenSection();

            this.Writer.AddParagraph("Below you'll find all the raw data tables that were retrieved for the report.");

            this.Writer.AddParagraph("");

            this.Writer.CloseSection();

            this.Writer.SetTitle();

            foreach (ReportTable table in this._mRawTables)
            {
                this.OpenInfoSlide(2, "Table: {0}".Fmt(table.LongTableName.ToUIString()));

                // Tables without a source query skip the query line and the subtitle switch.
                if (!table.SourceQuery.IsNull())
                {
                    this.Writer.AddParagraph("Source query: " + new QueryBuilder(table.SourceQuery).ToUIString());

                    this.Writer.SetSubTitle();
                }

                // The row cap is stored on the table itself, so it stays in effect for any later
                // output of the same table.
                table.MaxOutputCount = this.AnalyticsFile.MaxRawTableRowCount;

                this.AddSlideTable(table);
            }
        }

        /// <summary>
        /// Flags raw tables whose row count reached MaxResults, because a result set that hits the
        /// cap may be truncated. For example, with MaxResults 10000, a table with 10000 rows is
        /// listed and one with 9999 is not. Combined tables are excluded. The query is deferred, so
        /// it is evaluated again by Count and again by the foreach. Only table names and source
        /// queries are written, not the data.
        /// </summary>
        protected void AddBadTables()
        {
            var overflow = from p in _mRawTables where !p.IsCombined && p.DataRows.Count() >= AnalyticsFile.MaxResults select p;
            int overflowCount = overflow.Count();

            if (overflowCount == 0)
            {
                return;
            }

            OpenTitleSlide(1, "WARNING: Overflow Tables");

            Writer.OpenSection();

            string s = "The following tables contain {0} rows and might indicate that only partial data was downloaded from {1}.";

            Writer.AddParagraph(s.Fmt(AnalyticsFile.MaxResults, AnalyticsFile.Provider));

            Writer.CloseSection();

            Writer.SetBody();

            foreach (ReportTable table in overflow)
            {
                OpenInfoSlide(2, "Table: {0}".Fmt(table.LongTableName.ToUIString()));

                if (!table.SourceQuery.IsNull())
                {
                    Writer.AddParagraph("Source query: " + new QueryBuilder(table.SourceQuery).ToUIString());

                    Writer.SetSubTitle();
                }
            }
        }

        /// <summary>
        /// The section slide is opened before the two split checks, so it appears even when a check
        /// makes the method return. When no sheet table loads, ten rows are built for visit counts
        /// 1 to 9 plus "10+", with a separate download for each row.
        /// </summary>
        protected void AddNumberOfVisits(string section)
        {
            OpenSectionSlide("{0} Number of {1}".Fmt(section, VisitsName.ToLower()));

            if (!CheckNonBouncerSplit())
            {
                return;
            }

            if (!CheckNonPagesSplit())
            {
                return;
            }

            ReportTable dt2 = new ReportTable("Number of {0}".Fmt(VisitsName.ToLower()));

            // If LoadSheetTable succeeds, the table comes from the report sheet and all of the
            // building and downloading below is skipped.
            if (!LoadSheetTable(dt2))
            {
                dt2.DefaultDecimalCount = 0;

                dt2.DefaultColumnWidth = "80px";

                dt2.AddLabelsColumn("Count", "#", "40px");

                dt2.AddDataColumn<double>("Period%", VisitsPercentLabel, "60px");

                if (AnalyticsFile.HasSplit)
                {
                    dt2.AddDataColumn<double>("Split%", SplitPercentLabel, "60px");

                    if (AnalyticsFile.IncludeDifferences)
                    {
                        dt2.AddDataColumn<double>("Difference%", ToPercent("Diff"), "60px");
                    }
                }

                dt2.AddDataColumn<int>("Period", VisitsLabel);

                if (AnalyticsFile.HasSplit)
                {
                    // With a split, the period columns are relabelled after the base name so that
                    // both periods are named in the headers.
                    dt2.ColumnHeaders["Period%"] = ToPercent(AnalyticsFile.UIBaseName);
                    dt2.ColumnHeaders["Period"] = ToCount(AnalyticsFile.UIBaseName);

                    dt2.AddDataColumn<int>("Split", SplitLabel);

                    if (AnalyticsFile.IncludeDifferences)
                    {
                        dt2.AddDataColumn<int>("Difference", ToCount("Diff"));
                    }
                }

                // Rows 1 to 9 use an equality filter; row 10 uses greater-or-equal, which is why
                // its label gets a "+".
                for (int i = 1; i <= 10; i++)
                {
                    DataRow dr = dt2.Rows.Add();

                    string labeli = i.ToString();

                    if (i == 10)
                        labeli += "+";

                    dr[dt2.LabelsColumn] = labeli;

                    QueryBuilder qb = GetRawQueryWithPrimaryDates("dimensions=ga:visitCount&metrics=ga:visits");

                    if (i == 10)
                    {
                        qb.SetCountOfVisitsFilter(Op.GreaterThanOrEqual, i);
                    }
                    else
                    {
                        qb.SetCountOfVisitsFilter(Op.Equals, i);
                    }

                    string querytitle = "Number of {0} = {1}".Fmt(VisitsName.ToLower(), i);

                    ReportTable dt_site; ReportTable dt_split;

                    DownloadTables(qb.ToString(), out dt_site, out dt_split, querytitle);


                    // Each downloaded table is summed on the visits metric to give one count per
                    // bucket.
                    dr["Period"] = dt_site.SumInt("ga:visits");

                    // The split column stays unset when no split table was returned.
                    if (dt_split != null)
                    {
                        dr["Split"] = dt_split.SumInt("ga:visits");
                    }
                }

                // Percent columns are filled only after all ten rows exist, so each share is taken
                // over the complete column.
                dt2.SetPercentColumn("Period", "Period%");

                if (AnalyticsFile.HasSplit)
                {
                    dt2.SetPercentColumn("Split", "Split%");

                    if (AnalyticsFile.IncludeDifferences)
                    {
                        dt2.SetDifferenceColumn<double>("Difference", "Split", "Period");

                        dt2.SetDifferenceColumn<double>("Difference%", "Split%", "Period%");
                    }
                }

                // A chi-square column is added only when there is a split to compare against and
                // statistics are enabled.
                if (AnalyticsFile.HasSplit && AnalyticsFile.ApplyStatistics)
                {
                    AddChiSquareColumnTo(dt2, "Period", "Split");
                }

                // The grand total row is added last, after the percent, difference and statistics
                // columns are set.
                dt2.AddGrandTotalRow();
            }

            // When the loaded sheet table is unsupported, no chart or intermediate table is
            // written.
            if (UnsupportedReportSheetTable)
            {
                return;
            }

            var c = new CustomChart();

            c.LabelAxisTitle = "Number of {0}".Fmt(VisitsName.ToLower());

            c.DataAxisTitle = "{0} (in %)".Fmt(VisitsName.ToLower());

            // The axis is fixed at 0 to 100 because only the percent columns are charted.
            c.DataAxisMinimum = 0;

            c.DataAxisMaximum = 100;

            c.MaxDataCount = dt2.ProperDataRows.Count();

            c.Width = this.ChartWidth;

            c.Height = this.ChartHeight;

            c.Type = AnalyticsFile.DefaultChartType;

            c.DataAxisMinimum = 0;

            if (AnalyticsFile.HasSplit)
            {
                c.Series = new StringList(new string[] { "Period%", "Split%" });
            }
            else
            {
                c.Series = new StringList(new string[] { "Period%" });
            }

            c.SerieTitles = dt2.DataSerieTitles;

            c.LabelsColumn = dt2.LabelsColumn;

            c.DataTable = dt2;

            this.AddChart(c, ChartSuffix.SplitInfo);

            this.AddIntermediateTable(dt2);
        }

        /// <summary>
        /// Skipped unless IncludeSectionCountries is set. Data is downloaded only when no report
        /// sheet is present; with a sheet, AddGeo receives whatever _mCountries and
        /// _mCountriesForSplit already hold.
        /// </summary>
        protected void AddCountries(string section)
        {
            if (!AnalyticsFile.IncludeSectionCountries)
            {
                return;
            }

            string sectionTitle = "{0} Countries".Fmt(section);

            OpenSectionSlide(sectionTitle);

            bool dataFetched = AnalyticsFile.ReportSheet != null;

            if (!dataFetched)
            {
                if (!DownloadCountriesData())
                {
                    return;
                }
            }

            AddGeo(this._mCountries, this._mCountriesForSplit, "Countries", "Country", "ga:country", AnalyticsFile.CountriesComputedChartType);
        }

        /// <summary>
        /// Caches country visits in _mCountries and _mCountriesForSplit. A non-null _mCountries
        /// short-circuits with true, while a null site table returns false and leaves the cache
        /// empty, so the next call downloads again.
        /// </summary>
        private bool DownloadCountriesData()
        {
            if (this._mCountries != null)
            {
                return true;
            }

            string qstring = "dimensions=ga:country&metrics=ga:visits";

            QueryBuilder qb = new QueryBuilder(qstring);

            ReportTable dt_site; ReportTable dt_split;

            DownloadTablesForGeoSections(qb.ToString(), out dt_site, out dt_split, "Countries");

            _mCountries = dt_site;

            _mCountriesForSplit = dt_split;

            return _mCountries != null;
        }

        /// <summary>
        /// Builds a table of visit distributions over the dimension dim, with one percent column
        /// and one count column per timer group. All percent columns are added before all count
        /// columns, which fixes their order in the output.
        /// </summary>
        private void AddStandardsVisitsPerTimer(string section, string heading, string dim)
        {
            ReportTableSet set = new ReportTableSet();

            ReportTable dt2 = CreateStandardVisitsTable("{0} per Timer".Fmt(heading), dim);

            if (!LoadSheetTable(dt2))
            {
                var arrProps = new StringList();

                var arrExps = new StringList();

                dt2.DefaultColumnWidth = VisitTypesColumnWidth;

                // The timer set depends on the dimension: days since last visit uses
                // WithTwoTimersAndUp, page depth uses WithFirstTimers, and everything else uses
                // Standard.
                Timers t = Timers.Standard;

                if (dim == "ga:daysSinceLastVisit")
                {
                    t = Timers.WithTwoTimersAndUp;
                }
                else if (dim == "ga:pageDepth")
                {
                    t = Timers.WithFirstTimers;
                }

                foreach (QueryBuilder qb in GetTimers(t))
                {
                    var p = qb.Name + "%";

                    var p2 = ToPercent(qb.Name);

                    dt2.AddDataColumn<double>(p, p2, GetVisitTypesWidth(qb.Name));

                    // The legend title for each percent column is the bare timer name.
                    dt2.DataSerieTitles[p] = qb.Name;

                    arrProps.Add(p);
                }

                foreach (QueryBuilder qb in GetTimers(t))
                {
                    dt2.AddDataColumn<int>(qb.Name, ToCount(qb.Name), GetVisitTypesWidth(qb.Name));

                    arrExps.Add(qb.Name);
                }

                foreach (QueryBuilder qb in GetTimers(t))
                {
                    qb.SetSingleDimension(dim);

                    qb.SetMetrics(new string[] { "ga:visits" });

                    qb.SetSort(SortOrder.Ascending, dim);

                    string querytitle = "{0} - {1}".Fmt(heading, qb.Name);

                    // AddStandardVisits writes into columns named after each downloaded table's
                    // TableName and TableName plus "%", so those names must match the qb.Name
                    // columns added above.
                    var dtx = DownloadTable(qb.ToString(), qb.Name, querytitle, qb.Name);

                    set.Add(dtx);
                }

                // The chart series become only the percent columns. OutDataColumns2 keeps the
                // count columns, which AddStandardVisitsZipf later receives.
                dt2.DataSeries.Clear();

                dt2.DataSeries.AddRange(arrProps);

                dt2.OutDataColumns1 = new StringList(arrProps);

                dt2.OutDataColumns2 = new StringList(arrExps);
            }

            if (UnsupportedReportSheetTable)
            {
                return;
            }

            AddStandardVisits(section, heading, dim, dt2, set);
        }

        /// <summary>
        /// Fills dt2 from the downloaded timer tables only when no report sheet is present, then
        /// charts it as a spline. Depending on the statistics and split settings, it adds either a
        /// full slide table with a Zipf analysis or an intermediate table.
        /// </summary>
        private void AddStandardVisits(string section, string heading, string dim, ReportTable dt2, ReportTableSet set)
        {
            if (AnalyticsFile.ReportSheet == null)
            {
                // The distinct, sorted dimension values across all timer tables become the row
                // labels. The query is deferred, so it is re-evaluated on each loop below.
                var arrVisits = set.AllDataRows.Select(p => p.Field<int>(dim)).Distinct().OrderBy(p2 => p2);

                // For page depth, zero values are dropped with a warning; for other dimensions,
                // negative values are dropped with a warning.
                if (dim == "ga:pageDepth")
                {
                    var arrVisitsBad = arrVisits.Where(p => p == 0);

                    if (arrVisitsBad.Count() > 0)
                    {
                        base.ExecContext.LogWarningLine("Warning: {0}: Data feed contains data with {1} = 0 !".Fmt(section, dim));

                        arrVisits = arrVisits.Where(p => p > 0).OrderBy(p2 => p2);
                    }
                }
                else
                {
                    var arrVisitsBad = arrVisits.Where(p => p < 0);

                    if (arrVisitsBad.Count() > 0)
                    {
                        base.ExecContext.LogWarningLine("Warning: {0}: Data feed contains data with {1} < 0 !".Fmt(section, dim));

                        arrVisits = arrVisits.Where(p => p >= 0).OrderBy(p2 => p2);
                    }
                }

                foreach (ReportTable dtv in set.Tables)
                {
                    var p1 = dtv.TableName;

                    var p2 = dtv.TableName + "%";

                    int totalVisits = 0;

                    // The first pass totals visits over the accepted values only, so dropped
                    // values do not enter the denominator. For example, page depths 0, 1 and 2
                    // with 5, 30 and 70 visits give a total of 100, not 105.
                    foreach (var visits in arrVisits)
                    {
                        var visitsTemp =
                            (from p in dtv.DataRows where p.Field<int>(dim) == visits select p)
                                .Sum(p => p.Field<int>("ga:visits"));

                        totalVisits += visitsTemp;
                    }

                    foreach (int visits in arrVisits)
                    {
                        // Rows are fetched by the value's text, so each timer table writes its own
                        // two columns into the row for the same dimension value.
                        DataRow r = dt2.AcquireLabelRow(visits.ToString());

                        var visitsTemp = (from p in dtv.DataRows where p.Field<int>(dim) == visits select p).Sum(p => p.Field<int>("ga:visits"));

                        r[p1] = visitsTemp;

                        double percent = 0;

                        // A table with no accepted visits gets 0% instead of dividing by zero.
                        // Otherwise 30 of 100 visits gives 0.3, which becomes 30 before Round.
                        if (totalVisits > 0)
                        {
                            percent = (double)visitsTemp / (double)totalVisits;
                        }

                        percent = Round(percent * 100d);

                        r[p2] = percent;
                    }
                }

                dt2.AddGrandTotalRow();

                // The row cap is the smaller of the row count and NumberOfObservations; for
                // example, 40 rows with 25 observations charts 25.
                dt2.MaxOutputCount = Math.Min(dt2.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);
            }

            var c = new CustomChart
            {
                MaxDataCount = dt2.MaxOutputCount,

                Type = CustomChart.ChartType.Spline,

                LabelsColumn = dt2.LabelsColumn,

                LabelAxisTitle = heading,

                DataAxisTitle = "Visits (in %)",

                DataAxisMinimum = 0,

                DataAxisMaximum = 100,

                Width = this.ChartWidth,

                Height = this.ChartHeight,

                Series = dt2.DataSeries,

                SerieTitles = dt2.DataSerieTitles
            };

            MarkStatisticsValue(c, "Zipf");

            c.DataTable = dt2;

            this.AddChart(c, ChartSuffix.SplitInfo);

            // Statistics without a split get the full table plus a Zipf analysis of the count
            // columns; otherwise the table goes out as a level-2 intermediate table.
            if (AnalyticsFile.ApplyStatistics && !AnalyticsFile.HasSplit)
            {
                this.AddSlideTable(dt2);

                AddStandardVisitsZipf(section, dt2, dt2.OutDataColumns2);
            }
            else
            {
                AddIntermediateTable(2, dt2);
            }
        }

        /// <summary>
        /// An iterator that yields five visit queries over the total dates in a fixed order:
        /// Bouncers, OneTimers, TwoTimers, ThreetoNiners and TenPlusers. Each query is built only
        /// when reached during enumeration, so every enumeration creates new builders. Some groups
        /// are filtered through QueryBuilder helpers, and the others through URL-encoded filter
        /// text in the query string.
        /// </summary>
        public IEnumerable<QueryBuilder> GetTimesOfVisits()
        {
            string qstring = "metrics=ga:visits";

            {
                QueryBuilder qb = GetRawQueryWithTotalDates(qstring);

                qb.SetBouncers(FilterType.Include);

                qb.Name = "Bouncers";

                yield return qb;
            }

            string qstring1timer = "metrics=ga:visits&filters=ga:visitCount%3D%3D1;ga:pageDepth!%3D1";

            {
                QueryBuilder qb = GetRawQueryWithTotalDates(qstring1timer);

                qb.Name = "OneTimers";

                yield return qb;
            }

            string qstring2timer = "metrics=ga:visits&filters=ga:visitCount%3D%3D2";

            {
                QueryBuilder qb = GetRawQueryWithTotalDates(qstring2timer);

                qb.Name = "TwoTimers";

                yield return qb;
            }

            string qstring3to9 = "metrics=ga:visits";

            {
                QueryBuilder qb = GetRawQueryWithTotalDates(qstring3to9);

                qb.SetThreeToNiners(FilterType.Include);

                qb.Name = "ThreetoNiners";

                yield return qb;
            }

            string qstring10 = "metrics=ga:visits";

            {
                QueryBuilder qb = GetRawQueryWithTotalDates(qstring10);

                qb.SetTenPlusers(FilterType.Include);

                qb.Name = "TenPlusers";

                yield return qb;
            }
        }

        /// <summary>
        /// Downloads one table per group from GetTimesOfVisits into _mTimers, adding a split table
        /// to _mTimersSplit only when one is returned. On a later call the cache short-circuits and
        /// reports whether any tables were stored; a fresh download always returns true.
        /// </summary>
        private bool DownloadTimesOfVisitsData()
        {
            if (this._mTimers != null)
            {
                return (_mTimers.Tables.Count() > 0);
            }

            _mTimers = new ReportTableSet();

            _mTimersSplit = new ReportTableSet();

            foreach (QueryBuilder qb in GetTimesOfVisits())
            {
                AddTimeDimensions(qb);

                AddTimeDimensionsForStatistics(qb);

                // Visit count and page depth are added as dimensions so that each group's
                // filtering can be checked in the downloaded data.
                if (AnalyticsFile.IncludeSplitVerificationDimensions)
                {
                    qb.AddDimension("ga:visitCount");

                    qb.AddDimension("ga:pageDepth");
                }

                ReportTable dt_site = null;

                ReportTable dt_split = null;

                // The split method and page filter mode are passed explicitly rather than taken
                // from the settings.
                DownloadTables(SplitMethod.NoSplit, PageFilterMode.CategoriesOnly, qb.ToString(), out dt_site, out dt_split, qb.Name);

                if (dt_site != null)
                {
                    dt_site.DefaultColumnWidth = "80px";
                }

                if (dt_split != null)
                {
                    dt_split.DefaultColumnWidth = "80px";
                }

                _mTimers.Add(dt_site);

                if (dt_split != null)
                {
                    _mTimersSplit.Add(dt_split);
                }
            }

            return true;
        }
    }
}
