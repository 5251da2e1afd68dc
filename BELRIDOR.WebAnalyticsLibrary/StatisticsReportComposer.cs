/*
 * Builds the usage-statistics report for tracked application data: sessions over time, platforms,
 * geography, tracked event categories, file actions and help usage. ComposeReport1 runs the
 * numbered sections in a fixed order and advances the progress counter once after each step. Most
 * event sections hand a category and column specs to AddStandardEventTable, which queries event
 * actions for the primary period and, when present, the split period. It then merges both into one
 * ranked table with percent columns and a Pareto chart. Session-frequency data is fetched through
 * GetTimesOfVisits and cached in _mTimers and _mTimersSplit on first use.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using System.Data;
using System.Printing;
using System.Windows;
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;
using System.IO;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// Composes a time based report
    /// </summary>
    public class StatisticsReportComposer : ReportComposerBase<StatisticsWebAnalyticsFile>
    {
        /// <summary>
        /// Primary-period tables for the four session-frequency queries, filled once by
        /// DownloadTimesOfVisitsData; null means nothing has been downloaded yet.
        /// </summary>
        private ReportTableSet _mTimers;
        /// <summary>
        /// Split-period tables for the same queries; a table is added only when the split download
        /// returned one, so this set can hold fewer tables than _mTimers.
        /// </summary>
        private ReportTableSet _mTimersSplit;

        #region Statistics

        void AddNumberOfVisits()
        {
            // Leaves the section out entirely when the analytics file excludes it; the numbered
            // overload is then never called.
            if (!AnalyticsFile.IncludeSectionNumberOfVisits) return;

            AddNumberOfVisits("1.2");
        }

        public override string VisitsName
        {
            get { return "Uses"; }
        }

        public override string VisitTypeName
        {
            get { return "Use type"; }
        }
        public override string VisitTypeNamePlural
        {
            get { return "Use types"; }
        }


        public override IEnumerable<string> VisitTypes
        {
            // The four names match, in the same order, the Name values given to the queries in
            // GetTimesOfVisits.
            get { return new string[] { "OneTimers","TwoTimers", "ThreetoNiners", "TenPlusers" }; }
        }

        

        protected override string TooltipsDocument
        {
            get { return "StatisticsToolTips.xaml"; }
        }

        protected override IUrl TooltipsPath
        {
            // Formats the embedded resource path with TooltipsDocument, giving
            // "embedded:$exe$/Help/StatisticsToolTips.xaml".
            get { return new Url("embedded:$exe$/Help/{0}".Fmt(TooltipsDocument)); }
        }

        public StatisticsReportComposer(ExecContext exe, ReportType t,  IUrl target, StatisticsWebAnalyticsFile afile, DataFeed feed)
            : base(exe, t, target, afile, feed)
        {
            AutoPrefixDescriptions = true;
            AutoPrefixExplanations = true;
            AutoPrefixConditionBlocks = true;
        }

        protected override int GetSectionCount()
        {
            return 30;
        }


        protected override void ComposeReport1()
        {
            // Sections 1.1 to 1.6 check their include flags here, while the sections from 2.1 on
            // are called unconditionally and check their own flags inside. The progress counter is
            // advanced whether or not a section was written.
            if (AnalyticsFile.IncludeSectionVisitorsOverTime)
                AddVisitorsOverTime("1.1");
            ExecContext.IncProgress(1);
            if (AnalyticsFile.IncludeSectionNumberOfVisits)
                AddNumberOfVisits("1.2");
            ExecContext.IncProgress(1);
            if (AnalyticsFile.IncludeSectionTypesOfVisits)
                this.AddTypesOfVisits("1.3");
            ExecContext.IncProgress(1);
            if (AnalyticsFile.IncludeSectionHoursOfTheDay)
                AddHoursOfTheDay("1.4");
            ExecContext.IncProgress(1);
            if (AnalyticsFile.IncludeSectionWeekdays)
                AddWeekdays("1.5");
            ExecContext.IncProgress(1);
            if (AnalyticsFile.IncludeSectionDaysBetweenVisits)
                AddDaysBetweenVisits("1.6");
            ExecContext.IncProgress(1);
            AddOperatingSystems("2.1");
            ExecContext.IncProgress(1);
            AddOperatingSystemVersions("2.2");
            ExecContext.IncProgress(1);
            AddLanguages("2.3");
            ExecContext.IncProgress(1);
            AddScreenResolutions("2.4");
            ExecContext.IncProgress(1);
            AddColorDepths("2.5");
            ExecContext.IncProgress(1);
            // Section numbers are passed as strings and become the prefix of each section title,
            // e.g. "2.6 ...".
            AddConnectionSpeed("2.6"); // Connection Speed
            ExecContext.IncProgress(1);
            AddGeographicAreasOverTime("3.1");
            ExecContext.IncProgress(1);
            AddContinents("3.2");
            ExecContext.IncProgress(1);
            AddCountries("3.3");
            ExecContext.IncProgress(1);
            AddRegions("3.4");
            ExecContext.IncProgress(1);
            AddCities("3.5");
            ExecContext.IncProgress(1);
            AddEventCommands("4.1");
            ExecContext.IncProgress(1);
            AddEventCommandExceptions("4.2");
            ExecContext.IncProgress(1);
            AddEventExceptions("4.3");
            ExecContext.IncProgress(1);
            AddEventWarnings("4.4");
            ExecContext.IncProgress(1);
            AddEventCustom("4.5");
            ExecContext.IncProgress(1);
            AddEventFileOpen("5.1");
            ExecContext.IncProgress(1);
            // AddEventFileSave also writes sub-sections 5.2.1 and 5.2.2 for Save As and Save To,
            // each under its own include flag.
            AddEventFileSave("5.2");
            ExecContext.IncProgress(1);
            AddEventFileSend("5.3");
            ExecContext.IncProgress(1);
            AddEventHelpSearchPhrases("6.1");
            ExecContext.IncProgress(1);
            AddEventHelpSearchPhrasesWithNoResult("6.2");
            ExecContext.IncProgress(1);
            AddEventHelpTopics("6.3");
            ExecContext.IncProgress(1);
            AddEventHelpTopicIds("6.4");
            ExecContext.IncProgress(1);
            AddEventHelpMissingIds("6.5");
            ExecContext.IncProgress(1);
            AddEventHelpIndexTerms("6.6");
            ExecContext.IncProgress(1);
            AddEventHelpFavoriteTopics("6.7");
            ExecContext.IncProgress(1);
            AddEventHelpFavoriteSearchPhrases("6.8");
            ExecContext.IncProgress(1);
        }

        void AddUsersOverTime()
        {
            if (!AnalyticsFile.IncludeSectionVisitorsOverTime) return;

            AddVisitorsOverTime("1.1");
        }

        #endregion

        #region Misc stuff

        protected override void AddProlog()
        {
            if (!AnalyticsFile.IncludeProlog) return;

            
            // Spreadsheet output gets a title slide named "Report", which AddParameters and
            // AddEpilog later select by name to add their blocks to the same sheet.
            if (ReportType == ReportType.Spreadsheet)
                OpenTitleSlide(1, "Report");
            else
                OpenTitleSlide(1, "reports.example AppStats Report");
            
            Writer.OpenSection();
            // First throws if the feed has no user entries, so the prolog requires at least one
            // entry; only that first entry supplies the account name and title.
            var first = DataFeed.UserEntries.First();
            // A 200px first column keeps the labels of the following label/value paragraphs
            // aligned.
            Writer.SetColumns("200px");
            Writer.AddTabularParagraph("Application ID".Colon(), AnalyticsFile.Feed);
            Writer.AddTabularParagraph("Google Account".Colon(), first.AccountName.ToUIString());
            Writer.AddTabularParagraph("Google Account Title".Colon(), first.Title.ToUIString());
            Writer.AddParagraph("");
            
            Writer.CloseSection();
            Writer.SetBody();
        }

        protected override void AddParameters()
        {
            if (!AnalyticsFile.IncludeReportParameters)
                return;

            var parms = "Report Parameters";

            if (ReportType == ReportType.Spreadsheet)
            {
                // In a spreadsheet the parameters are written into the "Report" section that
                // AddProlog created, so without a prolog there is nowhere to put them and the
                // block is skipped.
                if (!AnalyticsFile.IncludeProlog)
                    return;
                Writer.SelectSectionNamed("Report");
                Writer.AddHeading2(parms);
            }
            else if(ReportType == ReportType.PowerPoint || Writer.LastTitle != null)
            {
                OpenTitleSlide(1, parms);
            }
            else
            {
                Writer.AddHeading2(parms);
            }

            Writer.OpenSection();
            Writer.SetColumns("200px");
            Writer.AddTabularParagraph("Report mode".Colon(), AnalyticsFile.UIReportMode);
            Writer.AddParagraph("");

            Writer.AddTabularParagraph("Start Date".Colon(), AnalyticsFile.ComputedDateSpan.Start.ToLongDateString());
            Writer.AddTabularParagraph("End Date".Colon(), AnalyticsFile.ComputedDateSpan.End.ToLongDateString());
            Writer.AddTabularParagraph("Split".Colon(), AnalyticsFile.UISplitMethod);
            // Split dates are shown only for a time-based split; other split methods report just
            // their name on the previous line.
            if (AnalyticsFile.HasTimeSplit)
            {
                Writer.AddTabularParagraph("Split Start Date".Colon(), AnalyticsFile.ComputedSplitSpan.Start.ToLongDateString());
                Writer.AddTabularParagraph("Split End Date".Colon(), AnalyticsFile.ComputedSplitSpan.End.ToLongDateString());
            }
            Writer.AddTabularParagraph("Granularity".Colon(), AnalyticsFile.UIGranularity);
            Writer.AddParagraph("");

            Writer.AddTabularParagraph("Include ROS".Colon(), AnalyticsFile.IncludeROS.GetStringValue());
            Writer.AddTabularParagraph("Sources".Colon(), AnalyticsFile.UIMediaWithoutROSSingleLine);
            Writer.AddParagraph("");

            Writer.AddTabularParagraph("Include ROW".Colon(), AnalyticsFile.IncludeROW.GetStringValue());
            // FirstOrDefault() != null treats both an empty list and a list whose first item is
            // null as no selection, so that line is omitted.
            if (AnalyticsFile.Continents.FirstOrDefault() != null)
                Writer.AddTabularParagraph("Continents".Colon(), new StringList(AnalyticsFile.Continents).ToString(", ", SharedStrings.NoSelection));
            if (AnalyticsFile.Countries.FirstOrDefault() != null)
                Writer.AddTabularParagraph("Countries".Colon(), new StringList(AnalyticsFile.Countries).ToString(", ", SharedStrings.NoSelection));
            if (AnalyticsFile.Regions.FirstOrDefault() != null)
                Writer.AddTabularParagraph("Regions".Colon(), new StringList(AnalyticsFile.Regions).ToString(", ", SharedStrings.NoSelection));
            if (AnalyticsFile.Cities.FirstOrDefault() != null)
                Writer.AddTabularParagraph("Cities".Colon(), new StringList(AnalyticsFile.Cities).ToString(", ", SharedStrings.NoSelection));
            Writer.AddParagraph("");

            Writer.AddTabularParagraph("Number of observations".Colon(), AnalyticsFile.NumberOfObservations.ToString());
            Writer.AddTabularParagraph("Min pageviews".Colon(), AnalyticsFile.MinPageviews.ToString());
            Writer.AddParagraph("");

            Writer.CloseSection();
            Writer.SetBody();
        }

        protected override void AddEpilog()
        {
            if (!AnalyticsFile.IncludeGeneratorInfo)
                return;

            // Spreadsheets append the generator block to the "Report" sheet under a heading; other
            // report types get a second-level title slide for it.
            var title = GlobalVariables.ProgramLongTitle;
            if (ReportType == ReportType.Spreadsheet)
            {
                if (!AnalyticsFile.IncludeProlog)
                    return;
                Writer.SelectSectionNamed("Report");
                Writer.AddParagraph("");
                Writer.AddHeading2(title);
            }
            else
            {
                OpenTitleSlide(2, title);
            }
            Writer.OpenSection();
            Writer.SetColumns("200px");

            // The [b]...[/b] markers wrap the times in the writer's bold markup.
            Writer.AddTabularParagraph("Generation start date".Colon(), "[b]{0}[/b]".Fmt(StartTime));
            Writer.AddTabularParagraph("Generation end date".Colon(), "[b]{0}[/b]".Fmt(EndTime));
            Writer.AddTabularParagraph("Generation time".Colon(), "[b]{0}[/b]".Fmt(ComposeTime.ToPrettyString()));
            Writer.CloseSection();
            Writer.SetBody();

            Writer.AddParagraph("");
        }
        #endregion
        #region Events

        protected void AddEventCustom(string section)
        {
            if (!AnalyticsFile.IncludeSectionCustomEvents)
                return;

            // Custom events are listed per event category: a first query finds the categories,
            // then each one gets its own numbered sub-section.
            OpenSectionSlide("{0} Custom Events".Fmt(section));
            AddSelectInfo();
            var n = 1;
            var cat = ApplicationTrackerCategories.Custom;
            // Unlike AddStandardEventTable, which uses the primary dates, this query spans the
            // total date range, so a category seen only in the split period still gets a
            // sub-section.
            var query = GetRawQueryWithTotalDates("");
            query.SetSingleDimension("ga:eventCategory");
            query.SetMetrics("ga:pageviews");
            query.SetCustomEventFilter(FilterType.Include, null);
            var table = DownloadTable(query.ToString(), "CustomEvents", null, null);

            // With no custom categories the section keeps only its heading and this message, and
            // no sub-table of contents is opened.
            if (table.RowCount == 0)
            {
                Writer.AddParagraph("Found no custom events in the data feed");
                Writer.SetBody();
                return;
            }

            // Sub-sections are bracketed by InsertSubtocSection and EndSubtocSection; an early
            // return between them would leave the sub-table of contents open.
            Writer.InsertSubtocSection();

            foreach (DataRow row in table.DataRows)
            {
                var cat2 = row.Field<string>("ga:eventCategory");
                var subcategory = ApplicationTracker.GetSubcategory(cat2);
                // Numbers the sub-sections from 1 in row order, e.g. section "4.5" gives "4.5.1",
                // "4.5.2" and so on.
                var section2 = "{0}.{1}".Fmt(section, n);
                n++;

                // The raw category string is passed as the filter category, and its subcategory,
                // converted from camel case, becomes the visible title.
                AddStandardEventTable(section2, subcategory.CamelToUIString(), cat2, null, "Event", null);
            }

            Writer.EndSubtocSection();
        }
        #endregion

        #region Usage
        void AddDaysBetweenVisits()
        {
            AddDaysBetweenVisits("1.6");
        }
        #endregion

        #region Event tables

        protected void AddEventCommands(string section)
        {
            if (!AnalyticsFile.IncludeSectionCommands)
                return;

            var title = "Commands";
            var dim1 = "Command";
            var category = ApplicationTrackerCategories.Command;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventExceptions(string section)
        {
            if (!AnalyticsFile.IncludeSectionExceptions)
                return;

            var title = "Exceptions";
            var dim1 = "Exception";
            var category = ApplicationTrackerCategories.Exception;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventWarnings(string section)
        {
            if (!AnalyticsFile.IncludeSectionWarnings)
                return;

            var title = "Warnings";
            var dim1 = "Warning";
            var category = ApplicationTrackerCategories.Warning;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventCommandExceptions(string section)
        {
            if (!AnalyticsFile.IncludeSectionCommandExceptions)
                return;

            var title = "Commands causing exceptions";
            // Each spec reads "source|index|name": here the command and the exception are both
            // parts of the event action, at indexes 0 and 1, and the message is part 0 of the
            // event label. The visible column names are Command, Exception and Message.
            var dim1 = "action|0|{0}".Fmt("Command");
            var dim2 = "action|1|{0}".Fmt("Exception");
            var dim3 = "label|0||{0}".Fmt("Message");
            var category = ApplicationTrackerCategories.CommandExceptions;

            AddStandardEventTable(section, title, category, null, dim1, dim2, dim3);
        }
        
        /// <summary>
        /// Two-dimension form; forwards with no third column.
        /// </summary>
        protected void AddStandardEventTable(string section, string title, string category, string subcategory, string dimColUI, string dim2ColUI)
        {
            AddStandardEventTable(section, title, category, subcategory, dimColUI, dim2ColUI, null);
        }

        /// <summary>
        /// Builds one ranked event table with a chart. The event actions for the category are
        /// downloaded for the primary period and, if a split exists, for the split period, and
        /// counts are summed per action. Each column spec is either a plain header, whose value is
        /// the action text itself, or a "action|", "label|" or "value|" spec that GetValue resolves
        /// against the primary table. The table is sorted by primary count, ranked, given percent
        /// columns and a grand total, and capped at NumberOfObservations rows.
        /// </summary>
        protected void AddStandardEventTable(string section, string title, string category, string subcategory, string dimColUI,
            string dim2ColUI, string dim3ColUI)
        {
            var title2 = "{0} {1}".Fmt(section, title);

            OpenSectionSlide(title2);
                
            ReportTable table1 = null;
            ReportTable table2 = null;
            var totalEventsCol = "ga:totalEvents";
            var valueCol = "ga:eventValue";
            var actionCol = "ga:eventAction";
            var labelCol = "ga:eventLabel";

            var query = GetRawQueryWithPrimaryDates("");
            // The event action is always the first dimension, because rows are keyed and merged by
            // action text below.
            query.SetSingleDimension(actionCol);
                        
            // The label dimension is needed only when a column spec reads from the label.
            if (dim2ColUI != null && dim2ColUI.StartsWith("label|"))
                query.AddDimension(labelCol);
            if (dim3ColUI != null && dim3ColUI.StartsWith("label|"))
                query.AddDimension(labelCol);
                 
            // Event value is requested as a second metric only when a column spec reads it;
            // otherwise only total events are fetched.
            if(dim2ColUI != null && dim2ColUI.StartsWith("value|"))
                query.SetMetrics(totalEventsCol, valueCol);
            else if(dim3ColUI != null && dim3ColUI.StartsWith("value|"))
                query.SetMetrics(totalEventsCol, valueCol);
            else
                query.SetMetrics(totalEventsCol);
            
            query.SetEventFilters(FilterType.Include, category, subcategory);
            // table1 holds the primary period; table2 holds the split period and may be null, in
            // which case only primary counts are used.
            DownloadTables(query.ToString(), out table1, out table2, title);

            // dictP collects every action seen in either period and becomes the row set; dictP2
            // and dictP3 hold the summed totals for the primary and split periods.
            var dictP = new Dictionary<string, string>();
            var dictP2 = new Dictionary<string, int>();
            foreach (DataRow row in table1.DataRows)
            {
                var t = row.Field<string>(actionCol);
                if (t.IsNull())
                    continue;

                var n = row.Field<int>(totalEventsCol);
                // One action can appear on several rows when the label is also a dimension, so
                // counts are added up. For example, rows (Save, 3) and (Save, 5) give Save = 8.
                dictP2[t] = dictP2.ContainsKey(t) ? dictP2[t] + n : n;
                dictP[t] = t;
            }

            // Split totals are kept separately so an action found only in the split period still
            // gets a row, with Period 0.
            var dictP3 = new Dictionary<string, int>();
            if (table2 != null)
            {
                foreach (DataRow row in table2.DataRows)
                {
                    var t = row.Field<string>(actionCol);
                    if (t.IsNull())
                        continue;

                    var n = row.Field<int>(totalEventsCol);
                    dictP3[t] = dictP3.ContainsKey(t) ? dictP3[t] + n : n;
                    dictP[t] = t;
                }
            }
                
            if (dictP.Count == 0)
            {
                Writer.AddParagraph("Found no recorded data for this section");
                Writer.SetBody();
                return;
            }

            var table = new ReportTable(title);
            table.DefaultColumnWidth = "60px";
            table.AddRankingColumn();
            var wideColumnWidth = "300px";
            // With a second dimension column the text columns share the width automatically
            // instead of one fixed 300px column.
            if (dim2ColUI != null)
                wideColumnWidth = "auto";

            // Spec strings are reduced to their trailing name for the column key and header, so
            // "action|1|Exception" becomes "Exception"; a plain spec such as "Command" is used
            // unchanged.
            var dim1Column = GetColumn(dimColUI);
            table.AddDataColumn<string>(dim1Column, dim1Column, wideColumnWidth);

            var dim2Column = GetColumn(dim2ColUI);
            if (dim2ColUI != null)
            {
                if (dim2ColUI.StartsWith("value|"))
                    table.AddDataColumn<int>(dim2Column, dim2Column, "60px");
                else
                    table.AddDataColumn<string>(dim2Column, dim2Column, wideColumnWidth);
            }

            var dim3Column = GetColumn(dim3ColUI);
            if (dim3ColUI != null)
            {
                if (dim3ColUI.StartsWith("value|"))
                    table.AddDataColumn<int>(dim3Column, dim3Column, "60px");
                else
                    table.AddDataColumn<string>(dim3Column, dim3Column, wideColumnWidth);
            }

            // Percent columns are created empty here and filled by SetPercentColumn after sorting.
            table.AddDataColumn<int>("Period%", "%", "60px");
            if (AnalyticsFile.HasSplit)
                table.AddDataColumn<int>("Split%", "%", "60px");
            table.AddDataColumn<int>("Period", "Period", "60px");
            if (AnalyticsFile.HasSplit)
                table.AddDataColumn<int>("Split", "Split", "60px");

            // Headers and chart series titles are renamed only when there is a split; without one
            // the default "%" and "Period" headers stand.
            if (AnalyticsFile.HasSplit)
            {
                table.ColumnHeaders["Period%"] = ToPercent(AnalyticsFile.UIBaseName);
                table.ColumnHeaders["Split%"] = SplitPercentLabel;
                table.ColumnHeaders["Period"] = ToCount(AnalyticsFile.UIBaseName);
                table.ColumnHeaders["Split"] = SplitLabel;
                table.DataSerieTitles["Period%"] = ToPercent(AnalyticsFile.UIBaseName);
                table.DataSerieTitles["Split%"] = SplitPercentLabel;
            }

            foreach (var key in dictP.Keys)
            {
                var nothing = key.GetStringValue(SharedStrings.NotSet);

                var row = table.Rows.Add();
                // Values for dotted specs come from the first primary-table row with this action;
                // a key found only in the split table yields null there.
                row[dim1Column] = GetValue(table1, key, dimColUI);
                if (dim2ColUI != null)
                    row[dim2Column] = GetValue(table1, key, dim2ColUI);
                if (dim3ColUI != null)
                    row[dim3Column] = GetValue(table1, key, dim3ColUI);

                if (dictP2.ContainsKey(key))
                    row["Period"] = dictP2[key];
                else
                    row["Period"] = 0;
                if (AnalyticsFile.HasSplit)
                {
                    if (dictP3.ContainsKey(key))
                        row["Split"] = dictP3[key];
                    else
                        row["Split"] = 0;
                }
            }

            // Sorts by primary count, highest first, then alphabetically by the first dimension to
            // break ties.
            table.Sort("Period DESC, {0}".Fmt(dim1Column));

            // Ranking and percentages are set after sorting so that rank 1 is the largest Period
            // count.
            table.SetRankingColumn();
            if (AnalyticsFile.HasSplit)
                table.SetPercentColumn(table.Columns["Split"], "Split%");
            table.SetPercentColumn(table.Columns["Period"], "Period%");

            // The grand total row is labelled in the first dimension column and added after the
            // percent columns are computed.
            table.TotalRowLabelColumn = dim1Column;
            table.AddGrandTotalRow();

            // Limits the output and the chart to the smaller of the row count and the configured
            // number of observations, e.g. 42 rows with NumberOfObservations 20 shows 20.
            table.MaxOutputCount = Math.Min(table.ProperDataRows.Count(), AnalyticsFile.NumberOfObservations);

            var list = new StringList();
            list.Add("Period%");
            if (AnalyticsFile.HasSplit)
                list.Add("Split%");
            // The chart plots the percent columns, so the data axis is fixed from 0 to 100.
            var chart = new CustomChart();
            chart.MaxDataCount = table.MaxOutputCount;
            chart.DataAxisTitle = "Observations (in %)";
            chart.DataAxisMinimum = 0;
            chart.DataAxisMaximum = 100;
            chart.Type = CustomChart.ChartType.PareToBar;
            // Labels come from the first dimension only for clustered bars; for the Pareto bar
            // type set above, the rank number is used.
            if (chart.Type == CustomChart.ChartType.ClusteredBar)
                chart.LabelsColumn = dim1Column;
            else
                chart.LabelsColumn = "Ranking";
            chart.Width = ChartWidth;
            chart.Height = ChartHeight;
            chart.Series = list;
            chart.SerieTitles = table.DataSerieTitles;
            chart.DataTable = table;
            AddChart(chart);
            AddSlideTable(table);
        }
        
        /// <summary>
        /// Returns a null or empty spec unchanged; for "action|", "label|" or "value|" specs it
        /// keeps the text after the last '|'.
        /// </summary>
        string GetColumn(string longcol)
        {
            if (longcol.IsNull())
                return longcol;
            if (longcol.StartsWith("action|") || longcol.StartsWith("label|") || longcol.StartsWith("value|"))
                return longcol.ToEndFromLast('|');
            return longcol;
        }
        /// <summary>
        /// Resolves one cell for the action kw. A plain spec leaves ix at -1 and returns kw itself.
        /// For a dotted spec, the second part of the split spec is read as an integer index,
        /// defaulting to 0. The first row whose action equals kw supplies the action or label text,
        /// and the part at that index is returned, or NotSet when that part is missing. A "value|"
        /// spec returns the row's event value instead. When no row matches, the result is null.
        /// </summary>
        object GetValue(ReportTable table, string kw, string col)
        {
            var ix = -1;
            StringList parts;
            if (col.StartsWith("action|") || col.StartsWith("label|") || col.StartsWith("value|"))
            {
                parts = new StringList(col, StringParseMethod.SimpleSplit);
                // For "action|1|Exception" this reads index 1, so the second part of the action
                // text is returned.
                ix = parts.GetIntAt(1, 0);
            }

            if (ix == -1)
                return kw;
            else
            {
                foreach (DataRow row in table.DataRows)
                {
                    var t = row.Field<string>("ga:eventAction");
                    // Only the first matching row is used; other rows with the same action but a
                    // different label are ignored.
                    if (t == kw)
                    {
                        if (col.StartsWith("label|"))
                            t = row.Field<string>("ga:eventLabel");
                        else if (col.StartsWith("value|"))
                        {
                            var v = row.Field<int>("ga:eventValue");
                            return v;
                        }

                        parts = new StringList(t, StringParseMethod.SimpleSplit);
                        var w = parts.TryGetAt(ix, SharedStrings.NotSet);
                        return w;
                    }
                }

                return null;
            }


        }



        protected void AddEventHelpFavoriteSearchPhrases(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpFavoriteSearchPhrases)
                return;

            var title = "Favorite Search Phrases";
            var dim1 = "Phrase";
            var category = ApplicationTrackerCategories.Help_FavoriteSearchPhrase;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpFavoriteTopics(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpFavoriteTopics)
                return;

            var title = "Favorite Topics";
            var dim1 = "Topic";
            var category = ApplicationTrackerCategories.Help_FavoriteTopic;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpIndexTerms(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpIndexTerms)
                return;

            var title = "Index Terms";
            var dim1 = "Term";
            var category = ApplicationTrackerCategories.Help_IndexTerm;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpTopics(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpTopics)
                return;

            var title = "Topics";
            var dim1 = "Topic";
            var category = ApplicationTrackerCategories.Help_Topic;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpTopicIds(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpTopicIds)
                return;

            var title = "Context-sensitive Topic Identifiers";
            var dim1 = "Identifier";
            var category = ApplicationTrackerCategories.Help_TopicId;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpMissingIds(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpMissingIds)
                return;

            var title = "Missing Context-sensitive Topic Identifiers";
            var dim1 = "Identifier";
            var category = ApplicationTrackerCategories.Help_MissingId;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpSearchPhrases(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpSearchPhrases)
                return;

            var title = "Search Phrases";
            var dim1 = "Phrase";
            var category = ApplicationTrackerCategories.Help_Search;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        protected void AddEventHelpSearchPhrasesWithNoResult(string section)
        {
            if (!AnalyticsFile.IncludeSectionHelpSearchPhrasesWithNoResult)
                return;

            var title = "Search Phrases With No Result";
            var dim1 = "Phrase";
            var category = ApplicationTrackerCategories.Help_SearchWithNoResult;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        #endregion

        #region Times of Visits
        void AddTypesOfVisits()
        {
            if (!AnalyticsFile.IncludeSectionTypesOfVisits)
                return;

            AddTypesOfVisits("1.3");
        }
        void AddWeekdays()
        {
            if (!AnalyticsFile.IncludeSectionWeekdays)
                return;

            AddWeekdays("1.5");
        }
        #endregion

        #region Files
        protected void AddEventFileOpen(string section)
        {
            if (!AnalyticsFile.IncludeSectionFileOpen)
                return;

            var title = "Open File";
            var dim1 = "Extension";
            var category = ApplicationTrackerCategories.File_OpenFile;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventFileSave(string section)
        {
            if (!AnalyticsFile.IncludeSectionFileSave)
                return;

            var title = "Save File";
            var dim1 = "Extension";
            var category = ApplicationTrackerCategories.File_SaveFile;
            AddStandardEventTable(section, title, category, null, dim1, null);

            // The sub-sections take the parent number with ".1" and ".2" appended, and are written
            // even if the Save File section itself is excluded.
            AddEventFileSaveAs(section+".1");
            AddEventFileSaveTo(section+".2");
        }

        protected void AddEventFileSaveAs(string section)
        {
            if (!AnalyticsFile.IncludeSectionFileSaveAs)
                return;

            var title = "Save File As";
            var dim1 = "Extension";
            var category = ApplicationTrackerCategories.File_SaveFileAs;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventFileSaveTo(string section)
        {
            if (!AnalyticsFile.IncludeSectionFileSaveTo)
                return;

            var title = "Save File To";
            var dim1 = "Extension";
            var category = ApplicationTrackerCategories.File_SaveFileTo;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }

        protected void AddEventFileSend(string section)
        {
            if (!AnalyticsFile.IncludeSectionFileSend)
                return;

            var title = "Send File";
            var dim1 = "Target";
            var category = ApplicationTrackerCategories.File_SendFile;

            AddStandardEventTable(section, title, category, null, dim1, null);
        }
        #endregion


        #region Counting visits

        /// <summary>
        /// Yields four fresh session-count queries over the total date range, named after the
        /// entries of VisitTypes. Because the method is an iterator, each enumeration builds new
        /// query objects, so dimensions added by one caller do not carry over to the next.
        /// </summary>
        public IEnumerable<QueryBuilder> GetTimesOfVisits()
        {
            // %3D%3D is the URL-encoded "==", so this query keeps only sessions whose visit count
            // is exactly 1; the next query uses 2.
            var qstring = "metrics=ga:visits&filters=ga:visitCount%3D%3D1";
            var query = GetRawQueryWithTotalDates(qstring);
            query.Name = "OneTimers";
            yield return query;

            var qstring2 = "metrics=ga:visits&filters=ga:visitCount%3D%3D2";
            var query2 = GetRawQueryWithTotalDates(qstring2);
            query2.Name = "TwoTimers";
            yield return query2;

            var qstring3 = "metrics=ga:visits";
            var query3 = GetRawQueryWithTotalDates(qstring3);
            // The three-to-nine and ten-plus ranges are applied by QueryBuilder filter helpers
            // rather than by a filter string.
            query3.SetThreeToNiners(FilterType.Include);
            query3.Name = "ThreetoNiners";
            yield return query3;

            var qstring4 = "metrics=ga:visits";
            var query4 = GetRawQueryWithTotalDates(qstring4);
            query4.SetTenPlusers(FilterType.Include);
            query4.Name = "TenPlusers";
            yield return query4;
        }

        /// <summary>
        /// Downloads the four frequency tables once and caches them. Later calls return true only
        /// if at least one primary table was stored; the first call returns true after downloading.
        /// </summary>
        private bool DownloadTimesOfVisitsData()
        {
            if (_mTimers != null)
                return _mTimers.Tables.Count() > 0;

            _mTimers = new ReportTableSet();
            _mTimersSplit = new ReportTableSet();
            foreach (var q in GetTimesOfVisits())
            {
                // Time dimensions are added so that each table breaks the counts down over time.
                AddTimeDimensions(q);
                // Verification dimensions split the rows further by visit count and page depth, so
                // each value can be checked against its frequency bucket.
                if (AnalyticsFile.IncludeSplitVerificationDimensions)
                {
                    q.AddDimension("ga:visitCount");
                    q.AddDimension("ga:pageDepth");
                }

                ReportTable table1 = null;
                ReportTable table2 = null;
                // Downloads with no split and a categories-only page filter; table2 may still be
                // null, and only non-null split tables are kept.
                DownloadTables(SplitMethod.NoSplit, PageFilterMode.CategoriesOnly, q.ToString(), out table1, out table2, q.Name);
                if (table1 != null)
                    table1.DefaultColumnWidth = "80px";
                if (table2 != null)
                    table2.DefaultColumnWidth = "80px";
                _mTimers.Add(table1);
                if (table2 != null)
                    _mTimersSplit.Add(table2);
            }
            return true;
        }

        /// <summary>
        /// Per-path variant with no caching: every call downloads a new set, filtered to the given
        /// query path, and includes only the visit-count verification dimension.
        /// </summary>
        private ReportTableSet DownloadTimesOfVisitsDataForPath(QueryPath path)
        {
            var set = new ReportTableSet();
            foreach (var q in GetTimesOfVisits())
            {
                AddTimeDimensions(q);
                q.SetQueryPathFilter(path);

                if (AnalyticsFile.IncludeSplitVerificationDimensions)
                    q.AddDimension("ga:visitCount");

                // Titles combine the query name and the path, e.g. "OneTimers - " followed by the
                // path text.
                var title = q.Name + " - " + path.ToString();

                var table = DataFeed.DownloadDataTable(q.ToString(), q.Name, title);

                set.Add(table);
            }
            return set;
        }
        #endregion

        #region Hours of the day

        void AddHoursOfTheDay()
        {
            if (!AnalyticsFile.IncludeSectionHoursOfTheDay)
                return;

            AddHoursOfTheDay("1.4");
        }

        #endregion
    }
}
