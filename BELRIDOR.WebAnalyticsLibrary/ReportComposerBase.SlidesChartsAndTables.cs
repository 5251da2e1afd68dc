using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Documents;
using BELRIDOR.OpenOfficeLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public abstract partial class ReportComposerBase<T> : DisposableController, IReportComposer where T:WebAnalyticsFile
    {
        /// <summary>
        /// Adds the section timing information.
        /// </summary>
        protected void AddSectionTimes()
        {
            // For spreadsheets the timing table is also gated by IncludeProlog and goes to the
            // "Report" sheet. Other report types get their own info slide.
            if (!AnalyticsFile.IncludeGenerationTimes) return;

            var heading = "Section Timing";
            if (ReportType == ReportType.Spreadsheet)
            {
                if (!AnalyticsFile.IncludeProlog) return;
                Writer.SelectSectionNamed("Report");
                Writer.AddHeading2(heading);
            }
            else
                OpenInfoSlide(2, heading);


            var dt2 = new ReportTable("SectionTimes");
            dt2.AddLabelsColumn<string>("Section", "Section", "350px");
            dt2.AddDataColumn<string>("Time", "Time", "200px");

            TimeSpan totalTimeSpan = new TimeSpan();

            // Sections are listed in _mSectionOrder order. Each section needs an entry in
            // _mSectionTimes.
            foreach (string section in _mSectionOrder)
            {
                var span = _mSectionTimes[section];
                var timeSpan = span.End - span.Start;
                dt2.Rows.Add(section, timeSpan.ToPrettyString());
                // The total is the plain sum of the listed spans. For example, 1.5 s plus 2 s
                // gives a TOTAL row of 3.5 s.
                totalTimeSpan = totalTimeSpan.Add(timeSpan);
            }

            // TOTAL is added as an ordinary last row after all section rows.
            dt2.Rows.Add("TOTAL", totalTimeSpan.ToPrettyString());

            Writer.AddTable(dt2, dt2.FooterCount);


        }


        /// <summary>
        /// The current chart being generated.
        /// </summary>
        protected CustomChart CurrentChart { get; set; }


        /// <summary>
        /// True if the report sheet specifies a table that
        /// cannot be reproduced in this demo.
        /// </summary>
        protected bool UnsupportedReportSheetTable { get; set; }

        /// <summary>
        /// Percent visits label.
        /// </summary>
        public string VisitsPercentLabel
        {
            // With the default VisitsName this yields "Visits(%)". It follows any override of
            // VisitsName.
            get { return ToPercent(VisitsName); }
        }

        /// <summary>
        /// Visits column name.
        /// </summary>
        public virtual string VisitsName
        {
            get { return "Visits"; }
        }

        /// <summary>
        /// Generic visit type names.
        /// </summary>
        public virtual string VisitTypeName
        {
            get { return "Visit type"; }
        }

        /// <summary>
        /// Generic plural visit type names.
        /// </summary>
        public virtual string VisitTypeNamePlural
        {
            get { return "Visit types"; }
        }

        /// <summary>
        /// Visits count label.
        /// </summary>
        public string VisitsLabel
        {
            // With the default VisitsName this yields "Visits(#)".
            get { return ToCount(VisitsName); }
        }

        /// <summary>
        /// Split percent label.
        /// </summary>
        public string SplitPercentLabel
        {
            // Yields "Split(%)".
            get { return ToPercent("Split"); }
        }

        /// <summary>
        /// Split count label.
        /// </summary>
        public string SplitLabel
        {
            // Yields "Split(#)".
            get { return ToCount("Split"); }
        }

        /// <summary>
        /// Loads a sheet table.
        /// </summary>
        /// <param name="dt2"></param>
        /// <returns></returns>
        protected bool LoadSheetTable(ReportTable dt2)
        {
            // Cleared on every call, so the flag only ever describes the most recent lookup.
            UnsupportedReportSheetTable = false;
            if (AnalyticsFile.ReportSheet == null) return false;

            XDocument additionalInfo;
            // Returns true both when the table loads and when it is missing. In the missing case a
            // notice is written and UnsupportedReportSheetTable is set, so callers must check that
            // flag to tell the two apart. False means there is no report sheet at all.
            DataTable dt = AnalyticsFile.ReportSheet.LookupTable(CurrentSection, dt2.LongTableName, out additionalInfo);
            if (dt == null)
            {
                UnsupportedReportSheetTable = true;
                Writer.AddParagraph("This section is not available in this demo.");
                ExecContext.LogWarningLine("NOTE: Missing table {0} in report sheet".Fmt(dt2.LongTableName));
                return true;
            }
            dt2.DataTable = dt;
            dt2.LoadInfo(additionalInfo);
            return true;
        }


        /// <summary>
        /// Adds a chart to the document.
        /// </summary>
        /// <param name="chart"></param>
        protected void AddChart(CustomChart chart)
        {
            AddChart(chart, ChartSuffix.None);
        }

        /// <summary>
        /// Options used to modify chart titles.
        /// </summary>
        protected enum ChartSuffix
        {
            /// <summary>
            /// Adds nothing.
            /// </summary>
            None,
            /// <summary>
            /// Adds section timing information.
            /// </summary>
            SectionTiming,

            /// <summary>
            /// Adds split information using the 
            /// <see cref="AddSplitInfo"/> method.
            /// </summary>
            SplitInfo,
            /// <summary>
            /// The chart shows a split: adds split information as SplitInfo does.
            /// </summary>
            Split,
            /// <summary>
            /// Adds neither split information nor section timing.
            /// </summary>
            NoStats,
            /// <summary>
            /// Adds both the split information and the section timing.
            /// </summary>
            Both
        }

        /// <summary>
        /// Adds a chart to the document.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="addSplitInfo"></param>
        protected void AddChart(CustomChart chart, ChartSuffix addSplitInfo)
        {
            // In DataArchive mode no chart, split info or description is written, and CurrentChart
            // is not set.
            if (GenerationType == GenerationType.DataArchive) return;

            // The data series is frozen before the writer receives the chart.
            chart.DataTable.FreezeDataSeries = true;

            // CurrentChart is set only while this call writes the chart and its notes, and it is
            // reset to null at the end.
            CurrentChart = chart;
            // With charts excluded, the split info, description and explanation are still written
            // below.
            if (AnalyticsFile.IncludeCharts)
                Writer.AddChart(chart);

            // Only SplitInfo, Split and Both add text here. None, NoStats and SectionTiming leave
            // the chart as drawn.
            switch (addSplitInfo)
            {
                case ChartSuffix.SplitInfo:
                case ChartSuffix.Split:
                case ChartSuffix.Both:
                    AddSplitInfo();
                    break;
                case ChartSuffix.NoStats:
                    break;
                case ChartSuffix.None:
                    break;
                case ChartSuffix.SectionTiming:
                    break;
            }
            // The description and explanation are added at most once per section. The
            // slide-opening methods reset these flags for each new slide.
            if (!HasSectionDescription && !CurrentSection.IsNull())
                AddDescription(CurrentSection);
            if (!HasSectionExplanation && !CurrentSection.IsNull())
                AddExplanation(CurrentSection);

            CurrentChart = null;
        }

        /// <summary>
        /// Open a new slide in the report.
        /// </summary>
        protected void OpenTitleSlide(int level,string text)
        {
            // DefaultSlideBody is cleared so the title slide gets no date body, unlike section
            // slides.
            StopSectionTime();
            HasSectionDescription = false;
            HasSectionExplanation = false;
            Writer.DefaultSlideBody = null;
            Writer.SlideType = "SmallSizeBody";
            Writer.NewSlide();
            Writer.AddHeading(level, text);
            Writer.SetTitle();
        }

        /// <summary>
        /// Open a new slide in the report.
        /// </summary>
        protected void OpenInfoSlide(int level,string text)
        {
            StopSectionTime();
            HasSectionDescription = false;
            HasSectionExplanation = false;
            Writer.SlideType = "Title Slide";
            Writer.DefaultSlideBody = null;
            Writer.NewSlide();
            Writer.AddHeading(2, text);
            Writer.AddToToc(2);
            Writer.SetTitle();
        }

        /// <summary>
        /// Open a new section slide.
        /// </summary>
        protected void OpenSectionSlide(string text)
        {
            HasSectionDescription = false;
            HasSectionExplanation = false;

            // The previous section's timing is stopped before this one starts, so each entry in
            // the timing table covers one section only.
            StopSectionTime();
            StartSectionTime(text);
            // The section key comes from UpToCharacter(' ') and its dot count sets the heading and
            // TOC level. For example, a key of "3.2" has one dot and gives level 2.
            CurrentSection = text.UpToCharacter(' ');
            var toplevel = CurrentSection.ToCharArray().Count(p => p == '.');
            toplevel++;
            // Slide type and default body are set before NewSlide so they apply to the slide being
            // opened.
            Writer.SlideType = "Title Slide";
            // Section slides carry the start and end dates as their default body. Title and info
            // slides set this to null.
            Writer.DefaultSlideBody = GenerateDefaultBody();
            Writer.NewSlide();
            Writer.AddHeading(toplevel, text);
            Writer.AddToToc(toplevel);
            Writer.SetTitle();
            Writer.SetSectionName(CurrentSection);
        }

        /// <summary>
        /// Generates default body text describing basic information about
        /// the report, suited for inclusions in the default section body.
        /// </summary>
        /// <returns></returns>
        protected Section GenerateDefaultBody()
        {
            Section section = new Section();

            Paragraph startDate = new Paragraph(new Run("Start Date: {0}".Fmt(AnalyticsFile.ComputedDateSpan.Start.ToLongDateString())));
            section.Blocks.Add(startDate);

            Paragraph endDate = new Paragraph(new Run("End Date: {0}".Fmt(AnalyticsFile.ComputedDateSpan.End.ToLongDateString())));
            section.Blocks.Add(endDate);

            return section;
        }

        /// <summary>
        /// Opens a subtitle slide. Historical info.
        /// </summary>
        /// <param name="text"></param>
        protected void OpenSubtitleSlide(string text)
        {
            // Unlike the other Open methods, this does not stop section timing or reset the
            // description flags.
            if (GenerationType == GenerationType.DataArchive) return;
            Writer.SlideType = "Title Slide";
            Writer.NewSlide();
            Writer.AddHeading(2, text);
            Writer.SetTitle();
        }

        

        /// <summary>
        /// Adds an exception encountered downloading a chart.
        /// </summary>
        /// <param name="what"></param>
        /// <param name="query"></param>
        /// <param name="ex"></param>
        protected void AddDownloadException(string what, QueryBuilder query, Exception ex)
        {
            Writer.AddHeading3("Download Error");
            Writer.AddParagraph("Failed to download data for {0}.".Fmt(what.Quote()));
            Writer.AddParagraph("Raw query string was {0}.".Fmt(query.ToUIString().Quote()));
            Writer.AddParagraph("Exception message was {0}.".Fmt(ex.Message.Quote()));
            // The empty paragraph separates this error block from following content.
            Writer.AddParagraph("");
        }

        /// <summary>
        /// Return true if there are non-empty pages selected.
        /// </summary>
        /// <remarks>
        /// Gets AnalyticsFile.Pages
        /// </remarks>
        protected bool CheckSelectedPages()
        {

            // An empty collection counts as no selection, and so does one whose first element is
            // null.
            if (AnalyticsFile.Pages.FirstOrDefault() == null)
            {
                Writer.AddParagraph("there are no selected pages".Paren());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true if there are selected categories if Include ROP (top levels is set)
        /// </summary>
        /// <remarks>
        /// Gets AnalyticsFile.PageCategories
        /// </remarks>
        protected bool CheckROPCategoriesOnly()
        {

            // When IncludeROP is on, this check always passes.
            if(!AnalyticsFile.IncludeROP)
            {
                if (AnalyticsFile.PageCategories.FirstOrDefault() == null)
                {
                    Writer.AddParagraph(
                        "\"Include ROP\" is deselected but there are no selected categories".Paren());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Return true if non-bouncer splits are selected.
        /// </summary>
        /// <returns>Return true if non bouncer split is selected. Otherwise, false.</returns>
        protected bool CheckNonBouncerSplit()
        {
            // Both TenPlusers and Bouncers splits are rejected. Each writes a parenthesized notice
            // and returns false so the caller can skip the section.
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnTenPlusers)
            {
                Writer.AddParagraph("splitting on TenPlusers not supported for this section".Paren());
                return false;
            }
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnBouncers)
            {
                Writer.AddParagraph("splitting on Bouncers not supported for this section".Paren());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Return true if non-split pages.
        /// </summary>
        /// <returns></returns>
        protected bool CheckNonPagesSplit()
        {
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnPages)
            {
                Writer.AddParagraph("splitting on Pages not supported for this section".Paren());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true of there are Geos if IncludeROW is selected.
        /// </summary>
        protected bool CheckGeos()
        {
            // When IncludeROW is on, this check always passes without looking at geos.
            if (!AnalyticsFile.IncludeROW)
            {
                if (!AnalyticsFile.HasGeos)
                {
                    Writer.AddParagraph("there are no Geo(s) to analyze".Paren());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Return true if there are selected non-empty pages and categories.
        /// </summary>
        protected bool CheckROP()
        {
            if (!AnalyticsFile.IncludeROP)
            {
                // The check uses the combined pages-and-categories list. A selection of only
                // categories still passes.
                if (AnalyticsFile.PagesAndCategories.FirstOrDefault() == null)
                {
                    Writer.AddParagraph(
                        "\"Include ROP\" is deselected but there are no selected pages/categories".Paren());
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Return true if there are selected non-empty pages or categories.
        /// </summary>
        protected bool CheckSelectedPagesOrCategories()
        {
            if(AnalyticsFile.PagesAndCategories.FirstOrDefault()==null)
            {
                Writer.AddParagraph("there are no selected pages/categories".Paren());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add not yet implemented notice.
        /// </summary>
        protected void AddNYI()
        {
            Writer.AddParagraph("not yet implemented".Paren());
        }

        /// <summary>
        /// Adds a section and places it in the TOC, with the specified
        /// level.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="sec"></param>
        protected void AddSection(int level, string sec)
        {
            // Logged even for a data archive, where no heading is written.
            ExecContext.LogStandardLine("Starting section {0}".Fmt(sec).Ellipses());
            if (GenerationType == GenerationType.DataArchive) return;
            Writer.AddHeading(level, sec);
        }

        /// <summary>
        /// Adds a level 1 section and places it in the TOC.
        /// </summary>
        /// <param name="sec"></param>
        protected void AddSection1(string sec)
        {
            ExecContext.LogStandardLine("Starting section {0}".Fmt(sec).Ellipses());
            if (GenerationType == GenerationType.DataArchive) return;
            Writer.AddHeading1(sec);
        }

        /// <summary>
        /// Adds a level 2 section and places it in the TOC.
        /// </summary>
        /// <param name="sec"></param>
        protected void AddSection2(string sec)
        {
            ExecContext.LogStandardLine("Starting section {0}".Fmt(sec).Ellipses());
            if (GenerationType == GenerationType.DataArchive) return;
            // Opening a section slide also resets the description flags and starts timing for this
            // section.
            OpenSectionSlide(sec);
            Writer.AddToToc(2);
        }

        /// <summary>
        /// Adds a level 3 section and places it in the TOC.
        /// </summary>
        /// <param name="sec"></param>
        protected void AddSection3(string sec)
        {
            // Unlike the other AddSection methods, nothing is logged in DataArchive mode.
            if (GenerationType == GenerationType.DataArchive) return;
            ExecContext.LogStandardLine("Starting section {0}".Fmt(sec).Ellipses());
            Writer.AddHeading3(sec);
            Writer.AddToToc(3);
        }

        /// <summary>
        /// Adds the periods header.
        /// </summary>
        /// <param name="level"></param>
        protected void AddPeriodHeader(int level)
        {
            if (GenerationType == GenerationType.DataArchive) return;
            // The heading appears only for time splits.
            if (AnalyticsFile.HasTimeSplit)
                Writer.AddHeading(level, "Base = {0}".Fmt(AnalyticsFile.UIDateSpan));
        }

        /// <summary>
        /// Adds the bases header.
        /// </summary>
        protected void AddBaseHeader(int level)
        {
            if (GenerationType == GenerationType.DataArchive) return;
            Writer.AddHeading(level, "Base = {0}".Fmt(AnalyticsFile.UIBaseHeader));
        }

        /// <summary>
        /// The columns headers, typically used for ROW/ROP.
        /// </summary>
        protected void AddSplitHeader(int level)
        {
            if (GenerationType == GenerationType.DataArchive) return;
            Writer.AddHeading(level, "Split = {0}".Fmt(AnalyticsFile.UISplitHeader));
        }

        /// <summary>
        /// Adds the selected pages and categories.
        /// </summary>
        protected void AddROPInfo()
        {
            if (GenerationType == GenerationType.DataArchive) return;
            // With a page split, the pages appear in AddSplitInfo's line instead.
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnPages) return;


            if (!AnalyticsFile.IncludeROP)
            {
                Writer.AddParagraph("Pages = {0}".Fmt(new StringList(AnalyticsFile.Pages).ToString(", ", SharedStrings.NoSelection)));
                Writer.AddParagraph("Categories = {0}".Fmt(new StringList(AnalyticsFile.PageCategories).ToString(", ", SharedStrings.NoSelection)));
            }
        }

        /// <summary>
        /// When the Split configuration option is set (either advertising or analytics)
        /// adds the split's general information.
        /// </summary>
        protected void AddSelectInfo()
        {
            if (GenerationType == GenerationType.DataArchive) return;
            // Runs only when there is no split. AddSplitInfo covers the split case, so the two
            // never both write.
            if (AnalyticsFile.SplitMethod != SplitMethod.NoSplit) return;

            
            AddROWInfo();
            AddROPInfo();
        }

        /// <summary>
        /// Adds the ROW Geos.
        /// </summary>
        protected void AddROWInfo()
        {
            if (GenerationType == GenerationType.DataArchive) return;
            // With a geo split, the geos appear in AddSplitInfo's line instead.
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnGeos) return;


            if (!AnalyticsFile.IncludeROW)
                Writer.AddParagraph("Geo(s) = {0}".Fmt(new StringList(AnalyticsFile.UIRegionsSingleLine).ToString(", ", SharedStrings.NoSelection)));
        }

        /// <summary>
        /// Display selected categories if Include ROP (Top Levels) is set.
        /// </summary>
        protected void AddROPInfoCategoriesOnly()
        {
            if (GenerationType == GenerationType.DataArchive) return;
            if (AnalyticsFile.SplitMethod == SplitMethod.SplitOnPages) return;


            if (!AnalyticsFile.IncludeROP)
            {
                Writer.AddParagraph("Categories = {0}".Fmt(new StringList(AnalyticsFile.PageCategories).ToString(", ", SharedStrings.NoSelection)));
                Writer.AddParagraph("");
            }
        }

        /// <summary>
        /// Adds the split and base labels to the header area of the slide.
        /// </summary>
        protected void AddSplitInfo()
        {
            if (GenerationType == GenerationType.DataArchive) return;
            // Writes one line such as "Base = A, Split = B, Geo(s) = C.". Split methods not listed
            // in the switch get only the base and split part.
            if (AnalyticsFile.SplitMethod == SplitMethod.NoSplit) return;

            var sb = new StringBuilder();
            sb.Append("Base = {0}, Split = {1}".Fmt(AnalyticsFile.UIBaseHeader,AnalyticsFile.UISplitHeader));
            switch (AnalyticsFile.SplitMethod)
            {
                case SplitMethod.SplitOnPages:
                    sb.Append(", ");
                    sb.Append("Pages/Categories = {0}".Fmt(AnalyticsFile.UIPagesSingleLine));
                    break;
                case SplitMethod.SplitOnGeos:
                    sb.Append(", ");
                    sb.Append("Geo(s) = {0}".Fmt(AnalyticsFile.UIRegionsSingleLine));
                    break;
                case SplitMethod.SplitOnSources:
                    sb.Append(", ");
                    // The sources shown come from UIMediaWithoutROSSingleLine.
                    sb.Append("Source(s) = {0}".Fmt(AnalyticsFile.UIMediaWithoutROSSingleLine));
                    break;
            }
            sb.Append(".");
            Writer.AddParagraph(sb.ToString());
        }

        protected void AddDateAndSplitDateInfo()
        {
            // Written only when the file has a time split. The values are the final period and
            // final split, not the base header.
            if (AnalyticsFile.HasTimeSplit)
                Writer.AddParagraph("Base = {0}, Split = {1}.".Fmt(AnalyticsFile.UIFinalPeriod,AnalyticsFile.UIFinalSplit));
        }

        /// <summary>
        /// Adds a header, makes sure it's in a new slide, and
        /// and adds the intermediate table.
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="table"></param>
        protected void AddIntermediateTable(string prefix, ReportTable table)
        {
            table.Section = CurrentSection;
            // The table is recorded before the DataArchive return, so archives still collect every
            // table even though nothing is written to the document.
            _mGeneratedTables.Add(table);
            // When IncludeIntermediateTables is off, the table is only recorded and nothing is
            // written.
            if (GenerationType == GenerationType.DataArchive) return;
            if (IncludeIntermediateTables)
            {
                Writer.ContinueSlide();

                // The heading level is the number of dots in prefix plus one. For example, "2.1.3"
                // gives level 3.
                var toplevel = prefix.ToCharArray().Count(p => p == '.');
                toplevel++;

                ExecContext.LogStandardLine("Adding intermediate table {0}".Fmt(table.TableName).Ellipses());
                Writer.AddHeading(toplevel, "{0} {1}".Fmt(prefix,table.TableName.Colon()));
                Writer.SetSubTitle();
                Writer.AddTable(table,table.FooterCount);
                Writer.AddParagraph("");
            }
        }

        /// <summary>
        /// Add sheet table.
        /// </summary>
        protected void AddSlideTable(ReportTable table)
        {
            if (table == null) return;
            AddSlideTable(table, true);
        }

        /// <summary>
        /// Add sheet table.
        /// </summary>
        protected void AddSlideTable(ReportTable table, bool flushDelayed)
        {
            if (table == null) return;

            table.Section = CurrentSection;
            // The table is recorded before the DataArchive return, so archive output still
            // receives it.
            _mGeneratedTables.Add(table);
            if (GenerationType == GenerationType.DataArchive) return;

            // ContinueSlide is called only when the current slide already has body content. A
            // fresh slide is reused as is.
            if (Writer.HasSlideBody)
                Writer.ContinueSlide();
            // A subtitle heading is added only if the slide has none yet, so a continued slide
            // keeps its existing subtitle.
            if (!Writer.HasSlideSubtitle)
            {
                Writer.AddHeading3(table.LongTableName.Colon());
                Writer.SetSubTitle();
            }

            Writer.AddTable(table,table.FooterCount);
            if (!HasSectionDescription && !CurrentSection.IsNull())
                AddDescription(CurrentSection);
            if (!HasSectionExplanation && !CurrentSection.IsNull())
                AddExplanation(CurrentSection);

            // When flushDelayed is true, queued intermediate tables are written after this slide
            // table, so they follow it in the document.
            if (flushDelayed)
                FlushDelayedIntermediateTables();
        }

        protected void AddDelayedIntermediateTable(string heading, ReportTable table)
        {
            table.OutputHeading = heading;
            _mDelayedIntermediateTables.Add(table);
        }
        protected void AddDelayedIntermediateTable(int level, ReportTable table)
        {
            table.HeadingLevel = level;
            _mDelayedIntermediateTables.Add(table);
        }
        protected void FlushDelayedIntermediateTables()
        {
            // Each table is routed through AddIntermediateTable(table). When both were set,
            // HeadingLevel wins over OutputHeading.
            foreach (ReportTable table in _mDelayedIntermediateTables)
            {
                AddIntermediateTable(table);
            }
            // Cleared after writing so a later flush does not emit the same tables again.
            _mDelayedIntermediateTables.Clear();
        }

        /// <summary>
        /// Adds an intermediate table.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="table"></param>
        protected void AddIntermediateTable(int level, ReportTable table)
        {
            table.Section = CurrentSection;
            _mGeneratedTables.Add(table);
            // Written when either intermediate tables or the spreadsheet report slide is enabled.
            // The heading is added only when continuing a slide that already has a body.
            if (IncludeIntermediateTables || IncludeSpreadsheetReportSlide)
            {
                ExecContext.LogStandardLine("Adding intermediate table {0}".Fmt(table.TableName).Ellipses());

                if (Writer.HasSlideBody)
                {
                    Writer.ContinueSlide();
                    Writer.AddHeading(level, table.TableName.Colon());
                    Writer.SetSubTitle();
                }
                Writer.AddTable(table, table.FooterCount);
                Writer.AddParagraph("");
            }
        }

        /// <summary>
        /// Adds an intermediate table.
        /// </summary>
        /// <param name="table"></param>
        protected void AddIntermediateTable(ReportTable table)
        {
            // A table carrying HeadingLevel or OutputHeading is delegated to the matching
            // overload, which records it itself. Recording it here as well would add it twice.
            if (table.HeadingLevel != null)
            {
                AddIntermediateTable(table.HeadingLevel.Value, table);
                return;
            }
            if(table.OutputHeading!=null)
            {
                AddIntermediateTableWithHeading(table,table.OutputHeading);
                return;
            }
            table.Section = CurrentSection;
            _mGeneratedTables.Add(table);
            if (IncludeIntermediateTables || IncludeSpreadsheetReportSlide)
            {
                ExecContext.LogStandardLine("Adding intermediate table {0}".Fmt(table.TableName).Ellipses());
                if (Writer.HasSlideBody)
                {
                    Writer.ContinueSlide();
                    
                    Writer.AddParagraph(table.TableName.Colon());
                    Writer.SetSubTitle();
                }
                Writer.AddTable(table, table.FooterCount);
                Writer.AddParagraph("");
            }
        }

        /// <summary>
        /// Adds an intermediate table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="optionalTitle"></param>
        protected void AddIntermediateTableWithHeading(ReportTable table, string optionalTitle)
        {
            table.Section = CurrentSection;
            _mGeneratedTables.Add(table);
            if (IncludeIntermediateTables || IncludeSpreadsheetReportSlide)
            {
                ExecContext.LogStandardLine("Adding intermediate table {0}".Fmt(table.TableName).Ellipses());
                if (Writer.HasSlideBody)
                {
                    Writer.ContinueSlide();

                }
                // When no title is given, the table name followed by a colon is used. The title is
                // shown only if the slide has no subtitle yet.
                if (optionalTitle == null)
                    optionalTitle = table.TableName.Colon();
                if (!Writer.HasSlideSubtitle)
                {
                    Writer.AddHeading3(optionalTitle);
                    Writer.SetSubTitle();
                }
                Writer.AddTable(table, table.FooterCount);


            }
        }

        /// <summary>
        /// Rounds a value to two decimal places.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        protected double Round(double r)
        {
            // Math.Round uses banker's rounding by default. For example, 2.125 rounds to 2.12, not
            // 2.13.
            return Math.Round(r, 2);
        }


        /// <summary>
        /// The lookup table used to map numbers to colors.
        /// </summary>
        /// <remarks>
        /// If <see cref="WebAnalyticsFile.GrayScaleOutput"/> is true, 
        /// indicating a black-and-white layout, the color factory will
        /// use gray scale.
        /// </remarks>
        /// <returns></returns>
        protected ValueDependentColors GetColorFactory()
        {
            return GetColorFactory(false);
        }

        protected ValueDependentColors GetColorFactory(bool reverse)
        {
            var factory = new ValueDependentColors();
            // Reverse swaps the start and end colors and keeps the middle color.
            factory.StartColor = AnalyticsFile.ColorMinValue.Value;
            factory.MidColor = AnalyticsFile.ColorMidValue.Value;
            factory.EndColor = AnalyticsFile.ColorMaxValue.Value;
            if (reverse)
            {
                factory.StartColor = AnalyticsFile.ColorMaxValue.Value;
                factory.MidColor = AnalyticsFile.ColorMidValue.Value;
                factory.EndColor = AnalyticsFile.ColorMinValue.Value;
            }
            // Gray scale replaces the configured colors: black to gray to white, or white to gray
            // to black when reversed.
            if (AnalyticsFile.GrayScaleOutput)
            {
                factory.StartColor = Colors.Black;
                factory.MidColor = Colors.Gray;
                factory.EndColor = Colors.White;
                if(reverse)
                {
                   factory.StartColor = Colors.White;
                   factory.MidColor = Colors.Gray;
                   factory.EndColor = Colors.Black;
                }
            }

            return factory;
        }

        /// <summary>
        /// Given some values, gets a list of colors back.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        protected Brush[] GetColors(IEnumerable<double> values)
        {
            return GetColorFactory().GetColors(values);
        }

        /// <summary>
        /// Adds percent designator to a base string.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToPercent(string src)
        {
            var s = src;
            // Only a single trailing "(#)" is replaced, and no space is inserted. For example,
            // "Visits(#)" and "Visits" both give "Visits(%)".
            if (s.EndsWith("(#)"))
                s = s.Substring(0, s.Length - "(#)".Length);
            return s + "(%)";
        }

        /// <summary>
        /// Removes suffix designator on a base string.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToNoSuffix(string src)
        {
            // The suffixes are checked once each, in the order %, #, n, t. For example, "X(n)(t)"
            // gives "X(n)", because "(n)" is not at the end when it is checked.
            var s = src;
            if (s.EndsWith("(%)"))
                s = s.Substring(0, s.Length - "(%)".Length);
            if (s.EndsWith("(#)"))
                s = s.Substring(0, s.Length - "(#)".Length);
            if (s.EndsWith("(n)"))
                s = s.Substring(0, s.Length - "(n)".Length);
            if (s.EndsWith("(t)"))
                s = s.Substring(0, s.Length - "(t)".Length);
            return s;
        }

        /// <summary>
        /// Adds count designator to a base string.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToCount(string src)
        {
            var s = src;
            // This mirrors ToPercent. For example, "Visits(%)" gives "Visits(#)".
            if (s.EndsWith("(%)"))
                s = s.Substring(0, s.Length - "(%)".Length);
            return s + "(#)";
        }

        /// <summary>
        /// Creates a split label.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToSplit(string src)
        {
            return "Split: " + src;
        }

        /// <summary>
        /// Adds a split count designator.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToSplitCount(string src)
        {
            // The count suffix is applied before the prefix. For example, "Visits" gives "Split:
            // Visits(#)".
            return ToSplit(ToCount(src));
        }

        /// <summary>
        /// Appends a split percent designator.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToSplitPercent(string src)
        {
            // For example, "Visits" gives "Split: Visits(%)".
            return ToSplit(ToPercent(src));
        }

        /// <summary>
        /// Suffix normalization
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToNorm(string src)
        {
            var s = src;
            // The suffix is appended unconditionally, so repeated calls stack it. For example,
            // applying this twice to "X" gives "X(n)(n)".
            return s + "(n)";
        }

        /// <summary>
        /// Suffix chi-square
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        protected string ToChi(string src)
        {
            string s = src;
            return s + "(c)";
        }


        protected string ToTTest(string src)
        {
            string s = src;
            return s + "(t)";
        }


    }

    
}
