/*
 * Holds the settings of one web analytics report as child elements of Root, reading each with a
 * fallback default and writing it back through a setter, and derives from them date spans, query
 * builders, time-slot labels and the display strings shown in the UI. Several getters defer to
 * another object first: AlterEgo for page, geo, split-date and selection values, DemoSheet or
 * DemoArchive for the ROP, ROS, ROW, statistics and split-method switches, and ReportSheet for
 * include-section flags left unset here. Raw start and end dates pass through RoundStartDate and
 * RoundEndDate into ComputedDateSpan, ComputedSplitSpan and their union ComputedTotalDateSpan,
 * which the query builders and GetTimeRangeTimes then read. Visit counts stored under the
 * Selection properties feed the percentage headers, and the visit dictionaries are read under
 * DownloadLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Markup;
using ChartType = BELRIDOR.ChartLibrary.CustomChart.ChartType;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// Abstract base whose subclasses supply Extension; each persisted setting is read and written
    /// by its element name under Root, so renaming an element string stops files already saved
    /// under the old name from loading that setting.
    /// </summary>
    public abstract class WebAnalyticsFile : WebBaseFile
    {
        public abstract string Extension { get; }

        /// <summary>
        /// Falls back to 300 when the element is absent from Root.
        /// </summary>
        public int PowerPointImageDpi
        {
            get { return Root.GetElementInt("PowerPointImageDpi", 300); }
            set { Root.SetElementValue("PowerPointImageDpi", value); }
        }

        public bool GrayScaleOutput
        {
            get { return Root.GetElementBool("GrayScaleOutput", false); }
            set { Root.SetElementValue("GrayScaleOutput", value); }
        }

        /// <summary>
        /// Amount passed to HLSColor.ToLighter when building the default red, yellow and green of
        /// the three threshold colors below.
        /// </summary>
        protected double DefaultLighterFactor { get { return 0.15; } }

        /// <summary>
        /// The getter never returns null despite the nullable type: with no stored element it
        /// returns red lightened by DefaultLighterFactor, otherwise it parses the stored text with
        /// ColorConverter, which throws on text it cannot read as a color.
        /// </summary>
        public Color? ColorMinValue
        {
            get
            {
                var s = Root.GetElementString("ColorMinValue", null);
                if (s == null)
                    return (new HLSColor(Colors.Red)).ToLighter(DefaultLighterFactor).ToColor();

                return (Color)ColorConverter.ConvertFromString(s);
            }
            // Stores the color as ColorConverter text, the same form the getter parses back; a
            // null value goes through SetElementValue with null, after which the getter falls back
            // to its lightened default whenever the element reads as null.
            set
            {
                if (!value.HasValue)
                    Root.SetElementValue("ColorMinValue", null);
                else
                    Root.SetElementValue("ColorMinValue", new ColorConverter().ConvertToString(value));
            }
        }

        /// <summary>
        /// Same storage and fallback scheme as ColorMinValue, with lightened yellow as the default
        /// when nothing is stored.
        /// </summary>
        public Color? ColorMidValue
        {
            get
            {
                var s = Root.GetElementString("ColorMidValue", null);
                if (s == null)
                    return (new HLSColor(Colors.Yellow)).ToLighter(DefaultLighterFactor).ToColor();

                return (Color)ColorConverter.ConvertFromString(s);
            }
            set
            {
                if (!value.HasValue)
                    Root.SetElementValue("ColorMidValue", null);
                else
                    Root.SetElementValue("ColorMidValue", new ColorConverter().ConvertToString(value));
            }
        }

        /// <summary>
        /// Same storage and fallback scheme as ColorMinValue, with lightened green as the default
        /// when nothing is stored.
        /// </summary>
        public Color? ColorMaxValue
        {
            get
            {
                var s = Root.GetElementString("ColorMaxValue", null);
                if (s == null)
                    return (new HLSColor(Colors.Green)).ToLighter(DefaultLighterFactor).ToColor();

                return (Color)ColorConverter.ConvertFromString(s);
            }
            set
            {
                if (!value.HasValue)
                    Root.SetElementValue("ColorMaxValue", null);
                else
                    Root.SetElementValue("ColorMaxValue", new ColorConverter().ConvertToString(value));
            }
        }

        /// <summary>
        /// Read through GetIncludeFlag, so a flag left unset in this file takes the linked
        /// ReportSheet's value; the default on both paths is true.
        /// </summary>
        public bool IncludeSectionTimeOnSiteVisitTypes
        {
            get { return GetIncludeFlag("IncludeSectionTimeOnSiteVisitTypes", true); }
            set { Root.SetElement("IncludeSectionTimeOnSiteVisitTypes", value); }
        }

        public bool IncludeSectionTimeOnSiteSources
        {
            get { return GetIncludeFlag("IncludeSectionTimeOnSiteSources", true); }
            set { Root.SetElement("IncludeSectionTimeOnSiteSources", value); }
        }

        public bool IncludeSectionTimeOnSiteGeos
        {
            get { return GetIncludeFlag("IncludeSectionTimeOnSiteGeos", true); }
            set { Root.SetElement("IncludeSectionTimeOnSiteGeos", value); }
        }

        /// <summary>
        /// Precedence runs DemoSheet's analytics file first, then DemoArchive's analytics file when
        /// that archive does not enable ROP itself, and only then this file's own element, default
        /// true; the setter always writes here, so a stored value has no effect while either demo
        /// link takes over.
        /// </summary>
        public bool IncludeROP
        {
            get
            {
                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile.IncludeROP;

                if (DemoArchive != null && !DemoArchive.ArchiveFile.ROP)
                    return DemoArchive.AnalyticsFile.IncludeROP;

                return Root.GetElementBool("IncludeROP", true);
            }
            set { Root.SetElement("IncludeROP", value); }
        }

        /// <summary>
        /// When AlterEgo is set it supplies the list instead of this file; the setter still writes
        /// to this file's Root, so a value set here is not seen by the getter while AlterEgo is
        /// set.
        /// </summary>
        public IEnumerable<string> PageCategories
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.PageCategories;

                // Stored as a PageCategories element holding one Category child per entry.
                return Root.GetElementCollection("PageCategories", "Category"); 
            }
            set { Root.SetElementCollection("PageCategories", "Category", value); }
        }

        /// <summary>
        /// Same AlterEgo delegation as PageCategories; entries are stored as Filter children and
        /// only take effect through PagePathFilters while EnablePageFilters is on.
        /// </summary>
        public IEnumerable<string> PageFilters
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.PageFilters;

                return Root.GetElementCollection("PageFilters", "Filter"); 
            }
            set { Root.SetElementCollection("PageFilters", "Filter", value); }
        }

        public bool EnablePageFilters
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.EnablePageFilters;

                return Root.GetElementBool("EnablePageFilters", false);
            }
            set { Root.SetElement("EnablePageFilters", value); }
        }

        /// <summary>
        /// Same AlterEgo delegation as PageCategories; each page is stored as a Page child of the
        /// Pages element.
        /// </summary>
        public IEnumerable<string> Pages
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.Pages;

                return Root.GetElementCollection("Pages", "Page"); 
            }
            set { Root.SetElementCollection("Pages", "Page", value); }
        }

        /// <summary>
        /// Categories come first, then pages, each wrapped as a QueryPath of its type that keeps a
        /// reference to this file; the sequence is lazy, so the lists are reread each time it is
        /// enumerated and later edits show up.
        /// </summary>
        public IEnumerable<QueryPath> PagesAndCategories
        {
            get 
            {
                foreach (var p in PageCategories)
                    yield return new QueryPath(QueryPath.Type.Category, p, this);

                foreach (var p in Pages)
                    yield return new QueryPath(QueryPath.Type.Page, p, this);
            }
        }

        /// <summary>
        /// Appends one ROP path after every page and category when IncludeROP is true, so ROP is
        /// always the last entry.
        /// </summary>
        public IEnumerable<QueryPath> PagesAndCategoriesWithROP
        {
            get
            {
                foreach (var p in PagesAndCategories)
                    yield return p;

                if (IncludeROP)
                    yield return new QueryPath(QueryPath.Type.ROP, "ROP", this);
            }
        }

        /// <summary>
        /// Pages only, without categories or ROP, each wrapped as a Page QueryPath.
        /// </summary>
        public IEnumerable<QueryPath> PagePaths
        {
            get 
            { 
                foreach (var p in Pages)
                    yield return new QueryPath(QueryPath.Type.Page, p, this);
            }
        }

        /// <summary>
        /// Categories only, without pages or ROP, each wrapped as a Category QueryPath.
        /// </summary>
        public IEnumerable<QueryPath> PageCategoryPaths
        {
            get 
            { 
                foreach (var p in PageCategories)
                    yield return new QueryPath(QueryPath.Type.Category, p, this);
            }
        }

        /// <summary>
        /// Categories followed by a single ROP path when IncludeROP is true; pages are left out.
        /// </summary>
        public IEnumerable<QueryPath> PageCategoryPathsWithROP
        {
            get
            {
                foreach (var p in PageCategories)
                    yield return new QueryPath(QueryPath.Type.Category, p, this);

                if (IncludeROP)
                    yield return new QueryPath(QueryPath.Type.ROP, "ROP", this);
            }
        }

        /// <summary>
        /// Yields nothing while EnablePageFilters is false, even if PageFilters holds entries, so
        /// callers can enumerate it without checking the switch.
        /// </summary>
        public IEnumerable<QueryPathFilter> PagePathFilters
        {
            get
            {
                if (EnablePageFilters)
                    foreach (var f in PageFilters)
                        yield return new QueryPathFilter(f);
            }
        }

        /// <summary>
        /// Edits the filters as one block of text with one filter per line: the getter joins them,
        /// the setter splits the text on line breaks and stores the pieces.
        /// </summary>
        public string UIPageFilters
        {
            get { return new StringList(PageFilters, StringParseMethod.SplitOnLines).ToString(); }
            set { PageFilters = new StringList(value, StringParseMethod.SplitOnLines); }
        }

        public string UIPrettyPageFilters
        {
            get 
            { 
                // Filters are shown as a quoted, comma-separated list; with filtering disabled the
                // list is wrapped as "disabled (...)" so the UI still shows what is stored.
                string pageFilters = new StringList(PageFilters).ToString("quoted-comma");

                if (!EnablePageFilters)
                    pageFilters = "disabled " + pageFilters.Paren();

                return pageFilters;
            }
        }

        /// <summary>
        /// Feed and UserName joined by a hyphen, e.g. feed "abc" and user "u1" give "abc-u1".
        /// </summary>
        public string CacheId
        {
            get { return string.Format("{0}-{1}", Feed, UserName); }
        }

        /// <summary>
        /// Reads this file's flag unless ReportSheet is set and the element here reads as null; in
        /// that case ReportSheet's analytics file decides, using the same default. A value stored
        /// in this file therefore always wins over the ReportSheet, and with no ReportSheet the
        /// default applies directly.
        /// </summary>
        protected bool GetIncludeFlag(string sec, bool def)
        {
            if (ReportSheet != null && Root.GetElementString(sec) == null)
                return ReportSheet.AnalyticsFile.Root.GetElementBool(sec, def);
            else
                return Root.GetElementBool(sec, def); 
        }

        /// <summary>
        /// Names the output after SourceUrl without its extension, or "Untitled" when there is
        /// none, places it in GeneratedReportFile.DefaultOutputFolder with the extension of the
        /// given report type, and passes the result through FileSystem.Default.GenerateUniqueUrl
        /// before returning it.
        /// </summary>
        public IUrl GenerateOutputUrl(ReportType t)
        {
            string fileName = "Untitled";

            if (SourceUrl != null)
                fileName = SourceUrl.NameWithoutExtension;

            IUrl url = GeneratedReportFile.DefaultOutputFolder.AddFile(
                fileName, t.GetExtension());

            url = FileSystem.Default.GenerateUniqueUrl(url);
            return url;
        }

        /// <summary>
        /// Start and end come from ComputedTotalDateSpan, so one query covers both the period and
        /// any time split; the Id is set to Feed.
        /// </summary>
        public QueryBuilder GetRawQueryWithTotalDates(string qstring)
        {
            var query = new QueryBuilder(qstring)
            {
                StartDate = ComputedTotalDateSpan.Start,
                EndDate = ComputedTotalDateSpan.End,
                Id = Feed
            };

            return query;
        }

        /// <summary>
        /// Starts from GetRawQuery, adds time dimensions for the current GranularityType, then
        /// removes every country, continent, region and city filter, so the query is not limited to
        /// any geographic area.
        /// </summary>
        public QueryBuilder GetQuery(string qstring)
        {
            var query = GetRawQuery(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveCountries();
            filters.RemoveContinents();
            filters.RemoveRegions();
            filters.RemoveCities();
            // The edited filter set is assigned back so the query carries the removals.
            query.Filters = filters;

            return query;
        }

        /// <summary>
        /// Same start as GetQuery, but after clearing the geographic filters it ORs in every
        /// selected continent, country, region and city, so a visit matching any one of the
        /// selections passes.
        /// </summary>
        public QueryBuilder GetAllRegionsQuery(string qstring)
        {
            var query = GetRawQuery(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveCountries();
            filters.RemoveContinents();
            filters.RemoveRegions();
            filters.RemoveCities();

            foreach (var c in Continents)
                filters.IncludeContinent(LogOp.Or, c);

            foreach (var c in Countries)
                filters.IncludeCountry(LogOp.Or, c);

            foreach (var r in Regions)
                filters.IncludeRegion(LogOp.Or, r);

            foreach (var c in Cities)
                filters.IncludeCity(LogOp.Or, c);

            // Assigning back is required for the OR filters added above to reach the query.
            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// Geographic query over the total date span that ANDs an exclusion of every selected
        /// continent, country, region and city, so only visits outside all of the selections
        /// remain; with no geos selected no exclusion is added.
        /// </summary>
        public QueryBuilder GetRestOfTheWorldQuery()
        {
            var qstring = QueryBuilder.GeographicSource;
            var query = GetRawQueryWithTotalDates(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveGeographicFilters();
            
            foreach (var c in Continents)
                filters.ExcludeContinent(LogOp.And, c);

            foreach (var c in Countries)
                filters.ExcludeCountry(LogOp.And, c);

            foreach (var r in Regions)
                filters.ExcludeRegion(LogOp.And, r);

            foreach (var c in Cities)
                filters.ExcludeCity(LogOp.And, c);

            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// Includes the given continent and excludes every other selected continent plus all
        /// selected countries, regions and cities. Example: with continents A and B and country C
        /// selected, the query for A keeps A while dropping B and C, so visits already counted
        /// under C are not counted again under A.
        /// </summary>
        public QueryBuilder GetContinentQuery(string continent)
        {
            var qstring = QueryBuilder.GeographicSource;
            var query = GetRawQueryWithTotalDates(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveGeographicFilters();
            filters.IncludeContinent(LogOp.And, continent);

            // Skipping the requested continent keeps its inclusion above from being cancelled by
            // its own exclusion.
            foreach (var c in Continents)
                if (c != continent)
                    filters.ExcludeContinent(LogOp.And, c);

            foreach (var c in Countries)
                filters.ExcludeCountry(LogOp.And, c);

            foreach (var r in Regions)
                filters.ExcludeRegion(LogOp.And, r);

            foreach (var c in Cities)
                filters.ExcludeCity(LogOp.And, c);

            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// Includes the given country and excludes only the selected regions and cities; other
        /// continents and countries are not excluded here because the country filter already limits
        /// the result.
        /// </summary>
        public QueryBuilder GetCountryQuery(string country)
        {
            var qstring = QueryBuilder.GeographicSource;
            var query = GetRawQueryWithTotalDates(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveGeographicFilters();
            filters.IncludeCountry(LogOp.And, country);

            foreach (var r in Regions)
                filters.ExcludeRegion(LogOp.And, r);

            foreach (var c in Cities)
                filters.ExcludeCity(LogOp.And, c);

            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// Includes the given region and excludes the selected cities, so visits counted under a
        /// separately selected city are left out of the region's figures.
        /// </summary>
        public QueryBuilder GetRegionQuery(string region)
        {
            var qstring = QueryBuilder.GeographicSource;
            var query = GetRawQueryWithTotalDates(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveGeographicFilters();
            filters.IncludeRegion(LogOp.And, region);

            foreach (var c in Cities)
                filters.ExcludeCity(LogOp.And, c);

            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// City is the finest level handled here, so after clearing geographic filters only the
        /// inclusion of the given city is added.
        /// </summary>
        public QueryBuilder GetCityQuery(string city)
        {
            var qstring = QueryBuilder.GeographicSource;
            var query = GetRawQueryWithTotalDates(qstring);
            query.AddTimeDimensions(GranularityType);

            var filters = query.Filters;
            filters.RemoveGeographicFilters();
            filters.IncludeCity(LogOp.And, city);
            query.Filters = filters;
            return query;
        }

        /// <summary>
        /// Walks forward one day at a time from January 1 of the year and returns the first date
        /// whose GetWeekOfYear equals the requested week, so the result is the earliest day of that
        /// week within the year.
        /// </summary>
        public DateTime GetFirstDayOfWeek(int year, int week)
        {
            DateTime time = new DateTime(year, 1, 1);
            while (true)
            {
                int w = time.GetWeekOfYear();
                if (w == week)
                    return time;

                time = time.Add(new TimeSpan(1, 0, 0, 0));
            }
        }

        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException for a month outside 1 to 12.
        /// </summary>
        public DateTime GetFirstDayOfMonth(int year, int month)
        {
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// Turns a time label of the kind GetTimeRangeTimes builds back into the first date it
        /// covers, chosen by GranularityType: Day labels are parsed as a full date and Year labels
        /// as a year number giving January 1.
        /// </summary>
        public DateTime GetFirstDayOfLongTime(string longDate)
        {
            switch (GranularityType)
            {
                case GranularityType.Day:
                    // Value throws InvalidOperationException when the label does not parse as a
                    // date.
                    return ((string)longDate).GetDateTimeValue().Value;

                case GranularityType.Year:
                    // A label that is not a number gives year 0, for which the DateTime
                    // constructor throws.
                    return new DateTime(((string)longDate).GetIntValue(0), 1, 1);

                default:
                    // Week and Month labels have the form year, colon, two-digit number, e.g. a
                    // month label ending in ":05" gives number 5; the text before the colon is the
                    // year and the text after it the week or month.
                    int year = ((string)longDate).UpToCharacter(':', 0).GetIntValue(0);
                    int num = ((string)longDate).ToEndFrom(':').GetIntValue(0);

                    if (GranularityType == GranularityType.Week)
                        return GetFirstDayOfWeek(year, num);

                    if (GranularityType == GranularityType.Month)
                        return GetFirstDayOfMonth(year, num);

                    // Day and Year return earlier, so this is reached only for a granularity other
                    // than the four handled.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Steps one granularity unit back and returns the first day of that earlier unit, except
        /// for Day, which simply subtracts one day.
        /// </summary>
        public DateTime SubtractGranularity(DateTime time)
        {
            switch (GranularityType)
            {
                case GranularityType.Day:
                    return time.Subtract(new TimeSpan(1, 0, 0, 0, 0));

                case GranularityType.Week:
                    // In week 1 the previous week lies in the prior year, so the week number of
                    // December 31 of that year is looked up and its first day returned; otherwise
                    // the first day of week w minus 1 in the same year is returned.
                    int w = time.GetWeekOfYear();
                    if (w == 1)
                    {
                        DateTime newTime = new DateTime(time.Year - 1, 12, 31);
                        int newWeek = newTime.GetWeekOfYear();
                        return GetFirstDayOfWeek(newTime.Year, newWeek);
                    }
                    else
                    {
                        return GetFirstDayOfWeek(time.Year, w - 1);
                    }

                case GranularityType.Month:
                    // The result is the 1st of the previous month whatever day the input was on;
                    // January wraps to December 1 of the prior year.
                    int m = time.Month;

                    if (m == 1)
                        return new DateTime(time.Year - 1, 12, 1);
                    else
                        return GetFirstDayOfMonth(time.Year, m - 1);

                case GranularityType.Year:
                    // Any date in a year steps back to January 1 of the year before.
                    return new DateTime(time.Year - 1, 1, 1);

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns the last date covered by the unit that starts at the given date, which callers
        /// are expected to pass as the first day of a unit.
        /// </summary>
        public DateTime EndOfGranularity(DateTime time)
        {
            switch (GranularityType)
            {
                case GranularityType.Day:
                    return time;

                case GranularityType.Week:
                    // Adds 7 days to the week's start date.
                    return time.Add(new TimeSpan(7, 0, 0, 0));

                case GranularityType.Month:
                    // For a first-of-month input, adding one month and then taking one day back
                    // gives that month's last day, e.g. April 1 gives April 30.
                    var t = time.AddMonths(1);
                    return t.Subtract(new TimeSpan(1, 0, 0, 0));

                case GranularityType.Year:
                    // Always the last day of the input's year, whatever its month.
                    return new DateTime(time.Year, 12, 31);

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the ordered list of time labels between the start and end of the chosen span, one
        /// per day, week, month or year according to GranularityType, and returns it as a plain
        /// list. Labels use the same formats that GetFirstDayOfLongTime parses.
        /// </summary>
        public List<string> GetTimeRangeTimes(out bool didRemoveWeek53)
        {
            didRemoveWeek53 = false;
            DateTime start = ComputedDateSpan.Start;
            DateTime end = ComputedDateSpan.End;

            // A time split needs labels for both the period and the split, so the loop runs over
            // the total span instead of the period alone.
            if (SplitMethod == SplitMethod.SplitOnTime)
            {
                start = ComputedTotalDateSpan.Start;
                end = ComputedTotalDateSpan.End;
            }

            // Labels are collected with AddUnique, so the Month and Year cases, which advance one
            // day at a time, add each label once; e.g. the 31 days of one month yield a single
            // year:MM entry.
            var times = new StringList(StringParseMethod.SplitOnCommaQuoted);

            for (var time = start; time <= end; )
            {
                string item;
                // The step defaults to one day; only the Week case changes it.
                var span = new TimeSpan(1, 0, 0, 0);

                switch (GranularityType)
                {
                    case GranularityType.Day:
                        item = time.ToGoogleDate();
                        break;

                    case GranularityType.Week:
                        int w = time.GetWeekOfYear();
                        // Week labels are the calendar year, a colon and the week number padded to
                        // two digits, e.g. week 5 gives year:05.
                        item = time.Year + ":" + w.ToString().PadLeft(2, '0');
                        span = new TimeSpan(7, 0, 0, 0);

                        // go back to january 1 once we're out of data on a weekly basis, 
                        // to avoid rows showing up as null from the WAAPI
                        // (e.g. 12/31/2006 -> 2007:01)
                        if (time.Year != time.Add(span).Year)
                        {
                            // The label was already built from the old date; time jumps to January
                            // 1 of the next year, and the zero span keeps the increment at the end
                            // of the loop body from moving it again.
                            time = new DateTime(time.Year + 1, 1, 1);
                            span = new TimeSpan();
                        }

                        // seems that week 1 and 53 are identical, so we remove one of the two
                        if (w == 1 && times.Count > 0)
                        {
                            didRemoveWeek53 = true;
                            // When a week-1 label follows earlier entries, the previous label is
                            // inspected and removed if its week part is 53.
                            string lastTime = times.Last();
                            string week = lastTime.ToEndFrom(':');
                            if (week == "53")
                                times.Remove(lastTime);
                        }

                        break;

                    case GranularityType.Month:
                        item = time.Year + ":" + time.Month.ToString().PadLeft(2, '0');
                        break;

                    case GranularityType.Year:
                        item = time.Year.ToString();
                        break;

                    default:
                        throw new NotSupportedException();
                }

                // The step is applied before the label is added, and a label already present is
                // skipped by AddUnique.
                time = time.Add(span);
                times.AddUnique(item);
            }

            return times.ToList();
        }

        public bool IncludeSectionDaysBetweenVisits
        {
            get { return GetIncludeFlag("IncludeSectionDaysBetweenVisits", true); }
            set { Root.SetElement("IncludeSectionDaysBetweenVisits", value); }
        }

        public bool IncludeSectionOutliers
        {
            get { return GetIncludeFlag("IncludeSectionOutliers", true); }
            set { Root.SetElement("IncludeSectionOutliers", value); }
        }

        public bool IncludeSectionTopOutlierDifference
        {
            get { return GetIncludeFlag("IncludeSectionTopOutlierDifference", true); }
            set { Root.SetElement("IncludeSectionTopOutlierDifference", value); }
        }

        public bool IncludeSectionHoursOfTheDay
        {
            get { return GetIncludeFlag("IncludeSectionHoursOfTheDay", true); }
            set { Root.SetElement("IncludeSectionHoursOfTheDay", value); }
        }

        public bool IncludeSectionWeekdays
        {
            get { return GetIncludeFlag("IncludeSectionWeekdays", true); }
            set { Root.SetElement("IncludeSectionWeekdays", value); }
        }

        public bool IncludeSectionSourcesAndCategoriesPerPage
        {
            get { return GetIncludeFlag("IncludeSectionSourcesAndCategoriesPerPage", true); }
            set { Root.SetElement("IncludeSectionSourcesAndCategoriesPerPage", value); }
        }

        public bool IncludeSectionTypesOfVisitsPerPage
        {
            get { return GetIncludeFlag("IncludeSectionTypesOfVisitsPerPage", true); }
            set { Root.SetElement("IncludeSectionTypesOfVisitsPerPage", value); }
        }

        public bool IncludeSectionSelectedPages
        {
            get { return GetIncludeFlag("IncludeSectionSelectedPages", true); }
            set { Root.SetElement("IncludeSectionSelectedPages", value); }
        }

        public bool IncludeSectionGeographicAreasOverTimePerPage
        {
            get { return GetIncludeFlag("IncludeSectionGeographicAreasOverTimePerPage", true); }
            set { Root.SetElement("IncludeSectionGeographicAreasOverTimePerPage", value); }
        }

        /// <summary>
        /// AlterEgo's titles are returned when it is set; otherwise the dictionary is loaded from
        /// Root on first read and cached in _mPageTitles, so later reads return the same instance
        /// and changes made to it are seen by every caller.
        /// </summary>
        public Dictionary<string, string> PageTitles
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.PageTitles;

                if (_mPageTitles != null)
                    return _mPageTitles;
                _mPageTitles = Root.GetElementDictionary<string>("PageTitles");
                return _mPageTitles;
            }
            set
            {
                // The setter replaces the cache and the stored element together so they stay in
                // step.
                _mPageTitles = value;
                Root.SetElement("PageTitles", value);
            }
        }
        /// <summary>
        /// Cache for PageTitles; null until the property is first read or set.
        /// </summary>
        private Dictionary<string, string> _mPageTitles = null;

        /// <summary>
        /// Updates the title in the dictionary PageTitles returns and then writes the whole
        /// dictionary back to Root; both steps run under DownloadLock so concurrent callers do not
        /// interleave them.
        /// </summary>
        public void AddPageTitle(string path, string title)
        {
            lock (DownloadLock)
            {
                PageTitles[path] = title;
                Root.SetElement("PageTitles", PageTitles);
            }
        }

        /// <summary>
        /// Falls back to Xps when no report type is stored.
        /// </summary>
        public ReportType ReportType
        {
            get { return Root.GetElementEnum<ReportType>("ReportType", ReportType.Xps); }
            set { Root.SetElement("ReportType", value); }
        }

        /// <summary>
        /// The getter returns true without reading the stored element, so the Include flags
        /// combined with it below depend only on their own elements.
        /// </summary>
        public bool IncludeReportInformation
        {
            get { return true; }
            set { Root.SetElement("IncludeReportInformation", value); }
        }

        public bool IncludeCharts
        {
            get { return Root.GetElementBool("IncludeCharts", true); }
            set { Root.SetElement("IncludeCharts", value); }
        }

        /// <summary>
        /// Returns false for one Branding.Name value regardless of what is stored; otherwise it
        /// needs IncludeReportInformation and its own element, default true.
        /// </summary>
        public bool IncludeExplanations
        {
            get 
            {
                if (Branding.Name == Brand.Orange)
                    return false;

                return IncludeReportInformation && Root.GetElementBool("IncludeExplanations", true); 
            }
            set { Root.SetElement("IncludeExplanations", value); }
        }

        public bool IncludeDescriptions
        {
            get 
            {
                return IncludeReportInformation && Root.GetElementBool("IncludeDescriptions", true); 
            }
            set { Root.SetElement("IncludeDescriptions", value); }
        }

        public bool IncludeProlog
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeProlog", true); }
            set { Root.SetElement("IncludeProlog", value); }
        }

        /// <summary>
        /// Stored and read under the element name IncludeSectionTiming, not under its own name, and
        /// read through GetIncludeFlag so an unset value falls back to ReportSheet.
        /// </summary>
        public bool IncludeGenerationTimes
        {
            get { return IncludeReportInformation && GetIncludeFlag("IncludeSectionTiming", true); }
            set { Root.SetElement("IncludeSectionTiming", value); }
        }

        public bool IncludeToc
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeToc", true); }
            set { Root.SetElement("IncludeToc", value); }
        }

        public bool IncludeReportParameters
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeReportParameters", true); }
            set { Root.SetElement("IncludeReportParameters", value); }
        }

        public bool IncludeGeneratorInfo
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeGeneratorInfo", true); }
            set { Root.SetElement("IncludeGeneratorInfo", value); }
        }

        public bool EnableWebAccess
        {
            get { return Root.GetElementBool("EnableWebAccess", false); }
            set { Root.SetElement("EnableWebAccess", value); }
        }

        public string TeldedorAccountName
        {
            get { return Root.GetElementString("TeldedorAccountName", null); }
            set { Root.SetElement("TeldedorAccountName", value); }
        }

        public string ReportName
        {
            get { return Root.GetElementString("ReportName", null); }
            set { Root.SetElement("ReportName", value); }
        }

        /// <summary>
        /// Stored as a StringList parsed one entry per line.
        /// </summary>
        public StringList ReportRecipients
        {
            get { return Root.GetElementStringList("ReportRecipients", StringParseMethod.SplitOnLines); }
            set { Root.SetElement("ReportRecipients", value); }
        }

        public StringList ReportAdmins
        {
            get { return Root.GetElementStringList("ReportAdmins", StringParseMethod.SplitOnLines); }
            set { Root.SetElement("ReportAdmins", value); }
        }

        /// <summary>
        /// Text form for editing: the getter prints the list and the setter splits the text on line
        /// breaks into a new StringList.
        /// </summary>
        public string UIReportRecipients
        {
            get { return ReportRecipients.ToString(); }
            set { ReportRecipients = new StringList(value, StringParseMethod.SplitOnLines); }
        }

        public string UIReportAdmins
        {
            get { return ReportAdmins.ToString(); }
            set { ReportAdmins = new StringList(value, StringParseMethod.SplitOnLines); }
        }

        /// <summary>
        /// When nothing is stored, a new DataFeed is created on each read to supply its ChunkSize
        /// as the default.
        /// </summary>
        public int ChunkSize
        {
            get { return Root.GetElementInt("ChunkSize", new DataFeed().ChunkSize); }
            set { Root.SetElement("ChunkSize", value); }
        }

        public bool ContinueOnErrors
        {
            get { return Root.GetElementBool("ContinueOnErrors", true); }
            set { Root.SetElement("ContinueOnErrors", value); }
        }

        public bool CacheTables
        {
            get { return Root.GetElementBool("CacheTables", true); }
            set { Root.SetElement("CacheTables", value); }
        }

        /// <summary>
        /// Off by default; like the other table flags here it also requires
        /// IncludeReportInformation.
        /// </summary>
        public bool IncludeRawTables
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeRawTables", false); }
            set { Root.SetElement("IncludeRawTables", value); }
        }

        public bool IncludeAllIntermediateTables
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeAllIntermediateTables", false); }
            set { Root.SetElement("IncludeAllIntermediateTables", value); }
        }

        /// <summary>
        /// Unlike the raw and all-intermediate flags, this one defaults to true.
        /// </summary>
        public bool IncludeIntermediateTables
        {
            get { return IncludeReportInformation && Root.GetElementBool("IncludeIntermediateTables", true); }
            set { Root.SetElement("IncludeIntermediateTables", value); }
        }

        public bool IncludeSpreadsheetRoundtripInfo
        {
            get { return Root.GetElementBool("IncludeSpreadsheetRoundtripInfo", false); }
            set { Root.SetElement("IncludeSpreadsheetRoundtripInfo", value); }
        }

        /// <summary>
        /// Returns null while SelectionTimeSlotCount is unset; otherwise a count with a singular or
        /// plural unit from GranularityType, e.g. 1 gives "1 week" and 3 gives "3 weeks".
        /// </summary>
        public string UITimeSlotCount
        {
            get
            {
                if (!SelectionTimeSlotCount.HasValue)
                    return null;

                int count = SelectionTimeSlotCount.Value;

                switch (GranularityType)
                {
                    case GranularityType.Day:
                        return count == 1 ? "1 day" : count + " days";

                    case GranularityType.Week:
                        return count == 1 ? "1 week" : count + " weeks";

                    case GranularityType.Month:
                        return count == 1 ? "1 month" : count + " months";

                    case GranularityType.Year:
                        return count == 1 ? "1 year" : count + " years";

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Any split method other than NoSplit gives "Exception"; with no split, "Basic" needs ROP,
        /// ROW and ROS all included, and anything else gives "Drilldown".
        /// </summary>
        public string UIReportMode
        {
            get
            {
                if (SplitMethod != SplitMethod.NoSplit)
                    return "Exception";

                if (IncludeROP && IncludeROW && IncludeROS)
                    return "Basic";

                return "Drilldown";
            }
        }

        public string UIReportModeLong
        {
            get { return "{0} Report Mode".Fmt(UIReportMode); }
        }

        /// <summary>
        /// UI text for Granularity, looked up through a new TimeTypeUIValueCollection on each read.
        /// </summary>
        public string UIGranularity
        {
            get { return new TimeTypeUIValueCollection().ToUI(Granularity); }
        }

        public string UIBaseName
        {
            get { return "Base"; }
        }

        /// <summary>
        /// UI text for SplitMethod, looked up through a new SplitMethodUIValueCollection on each
        /// read.
        /// </summary>
        public string UISplitMethod
        {
            get { return new SplitMethodUIValueCollection().ToUI(SplitMethod); }
        }

        /// <summary>
        /// Multi-line time summary. Without a time split it shows the period as a smart string or
        /// as start and end lines, plus the slot count in parentheses when known; with a time split
        /// it shows the final period with its share of visits and then the split span marked with
        /// an asterisk.
        /// </summary>
        public string UITime
        {
            get
            {
                var sb = new StringBuilder();

                if (!HasTimeSplit)
                {
                    string smart = ComputedDateSpan.ToSmartString();
                    if (smart != null)
                    {
                        sb.AppendLine(smart);
                    }
                    else
                    {
                        sb.AppendLine("{0} -".Fmt(ComputedDateSpan.Start.ToShortDateString()));
                        sb.AppendLine(ComputedDateSpan.End.ToShortDateString());
                    }

                    if (UITimeSlotCount != null)
                        sb.AppendLine(UITimeSlotCount.Paren());
                }
                else
                {
                    string percent = "";
                    if (SelectionBaseVisits > 0 && SelectionVisits > 0)
                        percent = " ({0}%)".Fmt(Math.Round((double)SelectionBaseVisits / SelectionVisits * 100));

                    sb.AppendLine("{0}{1}".Fmt(UIFinalPeriod, percent));
                }

                if (HasTimeSplit)
                {
                    string percent = "";
                    if (SelectionBaseVisits > 0 && SelectionVisits > 0)
                        percent = " ({0}%)".Fmt(Math.Round((double)SelectionSplitVisits / SelectionVisits * 100));

                    // The split line carries an asterisk to mark it as the split, the same marker
                    // used by UISplitInfo's "Split (*)" label.
                    string smart = ComputedSplitSpan.ToSmartString();
                    if (smart != null)
                    {
                        sb.AppendLine("{0}*{1}".Fmt(smart, percent));
                    }
                    else
                    {
                        sb.AppendLine("{0} -".Fmt(ComputedSplitSpan.Start.ToShortDateString()));
                        sb.AppendLine("{0}*{1}".Fmt(ComputedSplitSpan.End.ToShortDateString(), percent));
                    }
                }

                // TrimEnd drops the line break left by the last AppendLine.
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Longer time summary with labelled lines: plain period, then a base line or lines built
        /// from PrimaryComputedDateSpan when there is no secondary span, otherwise "Base:" followed
        /// by UIFinalPeriod, and finally split lines when a time split is set.
        /// </summary>
        public string UITimeLong
        {
            get
            {
                var sb = new StringBuilder();

                if (!HasTimeSplit)
                {
                    string smart = ComputedDateSpan.ToSmartString();
                    if (smart != null)
                    {
                        sb.AppendLine(smart);
                    }
                    else
                    {
                        sb.AppendLine("Start: {0}".Fmt(ComputedDateSpan.Start.ToShortDateString()));
                        sb.AppendLine("End: {0}".Fmt(ComputedDateSpan.End.ToShortDateString()));
                    }
                }
                else if (SecondaryComputedDateSpan == null && PrimaryComputedDateSpan != null)
                {
                    // Taken when a time split exists but SecondaryComputedDateSpan is null, so the
                    // base is shown from the primary span alone.
                    string smart = PrimaryComputedDateSpan.ToSmartString();
                    if (smart != null)
                    {
                        sb.AppendLine("{0}: {1}".Fmt(UIBaseName, smart));
                    }
                    else
                    {
                        sb.AppendLine("{0} Start: {1}".Fmt(UIBaseName, PrimaryComputedDateSpan.Start.ToShortDateString()));
                        sb.AppendLine("{0} End: {1}".Fmt(UIBaseName, PrimaryComputedDateSpan.End.ToShortDateString()));
                    }
                }
                else
                {
                    sb.AppendLine("{0}: {1}".Fmt(UIBaseName, UIFinalPeriod));
                }

                if (HasTimeSplit)
                {
                    string smart = ComputedSplitSpan.ToSmartString();
                    if (smart != null)
                    {
                        sb.AppendLine("Split: {0}".Fmt(smart));
                    }
                    else
                    {
                        sb.AppendLine("Split Start: {0}".Fmt(ComputedSplitSpan.Start.ToShortDateString()));
                        sb.AppendLine("Split End: {0}".Fmt(ComputedSplitSpan.End.ToShortDateString()));
                    }
                }

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// One line per medium including ROS, each rendered by QueryMedium.ToUI for the current
        /// split method.
        /// </summary>
        public string UIMedia
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var m in QueryMediaWithROS)
                    sb.AppendLine(m.ToUI(SplitMethod));

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Comma-separated UI names of the media without ROS; the separator is written before every
        /// item except the first.
        /// </summary>
        public string UIMediaWithoutROSSingleLine
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var m in QueryMedia)
                {
                    if (sb.Length > 0)
                        sb.Append(", ");

                    sb.Append(m.UIName);
                }

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// One labelled line per geo level that has at least one entry, followed by a ROW line when
        /// IncludeROW is true; empty levels are left out instead of being shown as no selection.
        /// </summary>
        public string UIRegionsVerbose
        {
            get
            {
                var sb = new StringBuilder();

                if (Continents.FirstOrDefault() != null)
                    sb.AppendLine("Continents: {0}".Fmt(new StringList(Continents).ToString(", ", SharedStrings.NoSelection)));

                if (Countries.FirstOrDefault() != null)
                    sb.AppendLine("Countries: {0}".Fmt(new StringList(Countries).ToString(", ", SharedStrings.NoSelection)));

                if (Regions.FirstOrDefault() != null)
                    sb.AppendLine("Regions: {0}".Fmt(new StringList(Regions).ToString(", ", SharedStrings.NoSelection)));

                if (Cities.FirstOrDefault() != null)
                    sb.AppendLine("Cities: {0}".Fmt(new StringList(Cities).ToString(", ", SharedStrings.NoSelection)));

                if (IncludeROW)
                    sb.AppendLine("ROW");

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// One line per geo, sorted by name with ROW last when included, each rendered by
        /// UIRegion.ToUI for the current split method.
        /// </summary>
        public string UIRegions
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var r in UIGeoListWithROW)
                    sb.AppendLine(r.ToUI(SplitMethod));

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Page and category paths joined by commas, categories first; ROP is not included.
        /// </summary>
        public string UIPagesSingleLine
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(new StringList(PagesAndCategories.Select(p => p.Path)).ToString(", "));
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// All geos in continent, country, region, city order with ROW appended when included,
        /// joined by commas.
        /// </summary>
        public string UIRegionsSingleLine
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(new StringList(AllGeosWithROW).ToString(", "));
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Returns the no-selection text when no split range is chosen, an empty string when a
        /// range is set but ComputedSplitSpan is null because the split method is not time, and
        /// otherwise the split span's text.
        /// </summary>
        public string UISplitDate
        {
            get
            {
                if (!SplitDateRange.HasValue)
                    return SharedStrings.NoSelection;

                if (ComputedSplitSpan == null)
                    return "";

                return ComputedSplitSpan.ToString();
            }
        }

        public string UIDate
        {
            get { return ComputedDateSpan.ToString(); }
        }

        public string UIDates
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendLine("Period: " + UIDate);
                sb.AppendLine("Split: " + UISplitDate);
                return sb.ToString().TrimEnd();
            }
        }

        public string UIDateSpan
        {
            get { return ComputedDateSpan.ToString(); }
        }

        /// <summary>
        /// Period line, then, when a split range is set, a split line and a line with the combined
        /// span from ComputedTotalDateSpan; a null primary span is reported as an invalid selection
        /// instead.
        /// </summary>
        public string UIFinalDateSpans
        {
            get
            {
                if (PrimaryComputedDateSpan == null)
                    return "invalid date and split state selection".Paren();

                var sb = new StringBuilder();
                sb.Append("Period: {0}".Fmt(UIFinalPeriod));

                if (SplitDateRange.HasValue)
                {
                    sb.AppendLine();
                    sb.Append("Split: {0}".Fmt(UIFinalSplit));
                    sb.AppendLine();
                    sb.Append("Period + Split: {0}".Fmt(ComputedTotalDateSpan.ToString()));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Shows the primary span alone, or "primary and secondary" when the period has both parts;
        /// a null primary span gives the invalid-selection text in parentheses.
        /// </summary>
        public string UIFinalPeriod
        {
            get
            {
                var primary = PrimaryComputedDateSpan;
                var secondary = SecondaryComputedDateSpan;

                if (primary == null)
                    return "invalid date and split state selection".Paren();

                if (secondary == null)
                    return primary.ToString();

                return "{0} and {1}".Fmt(primary.ToString(), secondary.ToString());
            }
        }

        public string UIFinalSplit
        {
            get
            {
                if (ComputedSplitSpan == null)
                    return SharedStrings.NoSelection;

                return ComputedSplitSpan.ToString();
            }
        }

        /// <summary>
        /// One line per page, category and ROP path, each with its percentage text from
        /// ToPercentUI; the no-selection text is shown when nothing is listed.
        /// </summary>
        public string UIPages
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var p in PagesAndCategoriesWithROP)
                    sb.AppendLine(p.ToPercentUI(SplitMethod, true));

                if (sb.Length == 0)
                    sb.Append(SharedStrings.NoSelection);

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Pages are listed first with a "Page:" label, then categories in their own text form,
        /// then ROP when included; an empty result shows the no-selection text.
        /// </summary>
        public string UIPagesVerbose
        {
            get
            {
                var sb = new StringBuilder();

                foreach (var p in Pages)
                    sb.AppendLine("Page: {0}".Fmt(p));

                foreach (var c in PageCategoryPaths)
                    sb.AppendLine(c.ToString());

                if (IncludeROP)
                    sb.AppendLine("ROP (Rest of Pages)");

                if (sb.Length == 0)
                    sb.Append(SharedStrings.NoSelection);

                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Label for the base side of the current split, with the base's share of SelectionVisits
        /// as a rounded whole percent when visits are above zero. For the Sources, Geos and Pages
        /// splits the base is the rest entry (ROS, ROW or ROP); for Bouncers and TenPlusers it is
        /// the visits without that group.
        /// </summary>
        public string UIBaseHeader
        {
            get
            {
                switch (SplitMethod)
                {
                    case SplitMethod.NoSplit:
                        return "no split".Paren();

                    case SplitMethod.SplitOnTime:
                    {
                        string header = UIFinalPeriod;
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)SelectionBaseVisits / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnSources:
                    {
                        string header = "ROS";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            // The visit dictionaries are read under DownloadLock, the same lock
                            // AddPageTitle holds while it updates.
                            lock (DownloadLock)
                            {
                                int rosVisits;
                                // TryGetValue leaves rosVisits at 0 when no ROS entry exists,
                                // giving "(0%)" instead of throwing.
                                SelectionMediaVisits.TryGetValue("ROS", out rosVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)rosVisits / visits * 100));
                            }
                        }
                        return header;
                    }

                    case SplitMethod.SplitOnBouncers:
                    {
                        string header = "Excluding Bouncers";
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)(visits - SelectionBouncerVisits) / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnTenPlusers:
                    {
                        string header = "Excluding TenPlusers";
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)(visits - SelectionTenPluserVisits) / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnGeos:
                    {
                        string header = "ROW";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            lock (DownloadLock)
                            {
                                int rowVisits;
                                SelectionRegionVisits.TryGetValue("ROW", out rowVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)rowVisits / visits * 100));
                            }
                        }
                        return header;
                    }

                    case SplitMethod.SplitOnPages:
                    {
                        string header = "ROP";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            lock (DownloadLock)
                            {
                                int ropVisits;
                                SelectionPageVisits.TryGetValue("ROP", out ropVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)ropVisits / visits * 100));
                            }
                        }
                        return header;
                    }

                    // Splits against another feed or site have no shared visit total, so the label
                    // carries no percentage.
                    case SplitMethod.SplitOnFeed:
                    case SplitMethod.SplitOnSite:
                    case SplitMethod.SplitOnDemoSite:
                        return "Data feed";

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Label for the split side, marked as Split (*) elsewhere. For Sources, Geos and Pages its
        /// percentage is the complement of the base header's share, e.g. 200 ROW visits out of 1000
        /// make the base 20% and "Geo(s)" 80%.
        /// </summary>
        public string UISplitHeader
        {
            get
            {
                switch (SplitMethod)
                {
                    case SplitMethod.NoSplit:
                        return "no split".Paren();

                    case SplitMethod.SplitOnTime:
                    {
                        // A time split with no range chosen has nothing to describe, so the header
                        // is empty.
                        if (!SplitDateRange.HasValue)
                            return "";

                        string header = UISplitDate;
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)SelectionSplitVisits / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnSources:
                    {
                        string header = "Sources";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            lock (DownloadLock)
                            {
                                int rosVisits;
                                SelectionMediaVisits.TryGetValue("ROS", out rosVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)(visits - rosVisits) / visits * 100));
                            }
                        }
                        return header;
                    }

                    case SplitMethod.SplitOnBouncers:
                    {
                        string header = "Bouncers";
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)SelectionBouncerVisits / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnTenPlusers:
                    {
                        string header = "TenPlusers";
                        int visits = SelectionVisits;
                        if (visits > 0)
                            header += " ({0}%)".Fmt((int)Math.Round((double)SelectionTenPluserVisits / visits * 100));
                        return header;
                    }

                    case SplitMethod.SplitOnGeos:
                    {
                        string header = "Geo(s)";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            lock (DownloadLock)
                            {
                                int rowVisits;
                                SelectionRegionVisits.TryGetValue("ROW", out rowVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)(visits - rowVisits) / visits * 100));
                            }
                        }
                        return header;
                    }

                    case SplitMethod.SplitOnPages:
                    {
                        string header = "Pages";
                        int visits = SelectionVisits;
                        if (visits > 0)
                        {
                            lock (DownloadLock)
                            {
                                int ropVisits;
                                SelectionPageVisits.TryGetValue("ROP", out ropVisits);
                                header += " ({0}%)".Fmt((int)Math.Round((double)(visits - ropVisits) / visits * 100));
                            }
                        }
                        return header;
                    }

                    case SplitMethod.SplitOnFeed:
                    case SplitMethod.SplitOnSite:
                        // Feed and site splits share one label, while the demo-site split gets its
                        // own below.
                        return "Data from other web site";

                    case SplitMethod.SplitOnDemoSite:
                        return "Data from demo site";

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Two lines combining UIBaseHeader and UISplitHeader; with no split it returns "(no
        /// split)" instead.
        /// </summary>
        public string UISplitInfo
        {
            get
            {
                if (SplitMethod == SplitMethod.NoSplit)
                    return "no split".Paren();

                var sb = new StringBuilder();
                sb.AppendLine("Base: {0}".Fmt(UIBaseHeader));
                sb.AppendLine("Split (*): {0}".Fmt(UISplitHeader));
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Same two lines as UISplitInfo, but returns an empty string when there is no split.
        /// </summary>
        public string UISplitInfoNoHeader
        {
            get
            {
                if (SplitMethod == SplitMethod.NoSplit)
                    return "";

                var sb = new StringBuilder();
                sb.AppendLine("Base: {0}".Fmt(UIBaseHeader));
                sb.AppendLine("Split (*): {0}".Fmt(UISplitHeader));
                return sb.ToString().TrimEnd();
            }
        }

        public bool IncludeSectionTopPages
        {
            get 
            { 
                return GetIncludeFlag("IncludeSectionTopPages", true);
            }
            set { Root.SetElement("IncludeSectionTopPages", value); }
        }

        /// <summary>
        /// Uses the chart type stored for this section, or DefaultChartType when none is stored;
        /// the other ComputedChartType properties below follow the same rule.
        /// </summary>
        public ChartType TopPagesComputedChartType { get { return TopPagesChartType ?? DefaultChartType; } }
        /// <summary>
        /// Null means no section-specific chart type, letting TopPagesComputedChartType fall back
        /// to the default.
        /// </summary>
        public ChartType? TopPagesChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("TopPagesChartType"); }
            set { Root.SetElement<ChartType>("TopPagesChartType", value); }
        }

        public bool IncludeSectionExitPages
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionExitPages", true); 
            }
            set { Root.SetElement("IncludeSectionExitPages", value); }
        }

        public bool IncludeSectionBouncerPages
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionBouncerPages", true); 
            }
            set { Root.SetElement("IncludeSectionBouncerPages", value); }
        }

        public bool IncludeSectionNewPagesOverTime
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionNewPagesOverTime", true); 
            }
            set { Root.SetElement("IncludeSectionNewPagesOverTime", value); }
        }

        /// <summary>
        /// One of the few section flags that default to false.
        /// </summary>
        public bool IncludeSectionNewPagesOverTimeNewPageTables
        {
            get { return GetIncludeFlag("IncludeSectionNewPagesOverTimeNewPageTables", false); }
            set { Root.SetElement("IncludeSectionNewPagesOverTimeNewPageTables", value); }
        }

        public bool IncludeSectionTimeOnPages
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionTimeOnPages", true); 
            }
            set { Root.SetElement("IncludeSectionTimeOnPages", value); }
        }

        public bool IncludeSectionLandingPages
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionLandingPages", true); 
            }
            set { Root.SetElement("IncludeSectionLandingPages", value); }
        }

        public bool IncludeSectionPageDepths
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionPageDepths", true); 
            }
            set { Root.SetElement("IncludeSectionPageDepths", value); }
        }

        public bool IncludeSectionSearchWords
        {
            get { return GetIncludeFlag("IncludeSectionSearchWords", true); }
            set { Root.SetElement("IncludeSectionSearchWords", value); }
        }

        public ChartType SearchWordsComputedChartType { get { return SearchWordsChartType ?? DefaultChartType; } }
        public ChartType? SearchWordsChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("SearchWordsChartType"); }
            set { Root.SetElement<ChartType>("SearchWordsChartType", value); }
        }

        public bool IncludeSectionSearchEngines
        {
            get { return GetIncludeFlag("IncludeSectionSearchEngines", true); }
            set { Root.SetElement("IncludeSectionSearchEngines", value); }
        }

        public ChartType SearchEnginesComputedChartType { get { return SearchEnginesChartType ?? DefaultChartType; } }
        public ChartType? SearchEnginesChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("SearchEnginesChartType"); }
            set { Root.SetElement<ChartType>("SearchEnginesChartType", value); }
        }

        public bool IncludeSectionReferringSites
        {
            get { return GetIncludeFlag("IncludeSectionReferringSites", true); }
            set { Root.SetElement("IncludeSectionReferringSites", value); }
        }

        public ChartType ReferringSitesComputedChartType { get { return ReferringSitesChartType ?? DefaultChartType; } }
        public ChartType? ReferringSitesChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("ReferringSitesChartType"); }
            set { Root.SetElement<ChartType>("ReferringSitesChartType", value); }
        }

        public bool IncludeSectionVisitorsOverTime
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionVisitorsOverTime", true); 
            }
            set { Root.SetElement("IncludeSectionVisitorsOverTime", value); }
        }

        public bool IncludeSectionSources
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionSources", true); 
            }
            set { Root.SetElement("IncludeSectionSources", value); }
        }

        public bool IncludeSectionSourcesAndCategoriesOverTime
        {
            get { return GetIncludeFlag("IncludeSectionSourcesAndCategoriesOverTime", true); }
            set { Root.SetElement("IncludeSectionSourcesAndCategoriesOverTime", value); }
        }

        public bool IncludeSectionGeographicAreasOverTime
        {
            get 
            {
                return GetIncludeFlag("IncludeSectionGeographicAreasOverTime", true); 
            }
            set { Root.SetElement("IncludeSectionGeographicAreasOverTime", value); }
        }

        public bool IncludeSectionNumberOfVisits
        {
            get { return GetIncludeFlag("IncludeSectionNumberOfVisits", true); }
            set { Root.SetElement("IncludeSectionNumberOfVisits", value); }
        }

        public bool IncludeSectionTypesOfVisits
        {
            get { return GetIncludeFlag("IncludeSectionTypesOfVisits", true); }
            set { Root.SetElement("IncludeSectionTypesOfVisits", value); }
        }

        public bool IncludeSectionPageViewsAndTime
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsAndTime", true); }
            set { Root.SetElement("IncludeSectionPageViewsAndTime", value); }
        }

        public bool IncludeSectionPageViewsAndTimePerTimer
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsAndTimePerTimer", true); }
            set { Root.SetElement("IncludeSectionPageViewsAndTimePerTimer", value); }
        }

        public bool IncludeSectionPageViewsAndTimePerSource
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsAndTimePerSource", true); }
            set { Root.SetElement("IncludeSectionPageViewsAndTimePerSource", value); }
        }

        public bool IncludeSectionPageViewsAndTimePerGeo
        {
            get 
            { 
                return GetIncludeFlag("IncludeSectionPageViewsAndTimePerGeo", true); 
            }
            set { Root.SetElement("IncludeSectionPageViewsAndTimePerGeo", value); }
        }

        public bool IncludeSectionOperatingSystems
        {
            get
            {
                return GetIncludeFlag("IncludeSectionOperatingSystems", true);
            }
            set { Root.SetElement("IncludeSectionOperatingSystems", value); }
        }

        public bool IncludeSectionOperatingSystemVersions
        {
            get
            {
                return GetIncludeFlag("IncludeSectionOperatingSystemVersions", true);
            }
            set { Root.SetElement("IncludeSectionOperatingSystemVersions", value); }
        }

        public bool IncludeSectionColorDepths
        {
            get
            {
                return GetIncludeFlag("IncludeSectionColorDepths", true);
            }
            set { Root.SetElement("IncludeSectionColorDepths", value); }
        }

        public bool IncludeSectionScreenResolutions
        {
            get
            {
                return GetIncludeFlag("IncludeSectionScreenResolutions", true);
            }
            set { Root.SetElement("IncludeSectionScreenResolutions", value); }
        }

        public bool IncludeSectionLanguages
        {
            get
            {
                return GetIncludeFlag("IncludeSectionLanguages", true);
            }
            set { Root.SetElement("IncludeSectionLanguages", value); }
        }

        public bool IncludeSectionConnectionSpeeds
        {
            get { return GetIncludeFlag("IncludeSectionConnectionSpeeds", true); }
            set { Root.SetElement("IncludeSectionConnectionSpeeds", value); }
        }

        /// <summary>
        /// Returns the stored stylesheet URL, or the ReportStyles.xaml resource embedded in this
        /// library when none is stored.
        /// </summary>
        public IUrl Stylesheet
        {
            get 
            {
                var s = Root.GetElementUrl("Stylesheet");
                if (s != null)
                    return s;

                return new BELRIDOR.FoundationLibrary.Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/ReportStyles.xaml");
            }
            set { Root.SetElement("Stylesheet", value); }
        }

        /// <summary>
        /// Defaults to 0 when no trigger count is stored.
        /// </summary>
        public int ScheduleVisitsCountTrigger
        {
            get { return Root.GetElementInt("ScheduleVisitsCountTrigger", 0); }
            set { Root.SetElement("ScheduleVisitsCountTrigger", value); }
        }

        /// <summary>
        /// Defaults to ScheduleTime.Never when nothing is stored.
        /// </summary>
        public ScheduleTime ScheduleTime
        {
            get { return Root.GetElementEnum<ScheduleTime>("ScheduleTime", ScheduleTime.Never); }
            set { Root.SetElementEnum("ScheduleTime", value); }
        }

        /// <summary>
        /// Defaults to 1 when no hour is stored.
        /// </summary>
        public int ScheduleHour
        {
            get { return Root.GetElementInt("ScheduleHour", 1); }
            set { Root.SetElementEnum("ScheduleHour", value); }
        }

        /// <summary>
        /// Same precedence as IncludeROP: DemoSheet's file, then DemoArchive's file when the
        /// archive does not enable ROS, then this file's element, default true.
        /// </summary>
        public bool IncludeROS
        {
            get 
            {
                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile.IncludeROS;

                if (DemoArchive != null && !DemoArchive.ArchiveFile.ROS)
                    return DemoArchive.AnalyticsFile.IncludeROS;

                return Root.GetElementBool("IncludeROS", true); 
            }
            set { Root.SetElement("IncludeROS", value); }
        }

        /// <summary>
        /// Media used when no Media element is stored; virtual so subclasses can supply their own
        /// defaults.
        /// </summary>
        public virtual IEnumerable<string> DefaultMedia
        {
            get 
            {
                return new string[] 
                    { "(none)", "referral", "organic" };
            }
        }

        /// <summary>
        /// Lazy sequence that yields AlterEgo's media when it is set; otherwise it yields
        /// DefaultMedia while no Media element exists and then the stored Medium entries.
        /// </summary>
        public IEnumerable<string> Media
        {
            get
            {
                if (AlterEgo != null)
                {
                    foreach (var x in AlterEgo.Media)
                        yield return x;
                }
                else
                {
                    // Checking for the element itself keeps a deliberately stored empty list apart
                    // from one that was never written.
                    if (Root.XElement("Media") == null)
                    {
                        // a media element doesn't exist, so we'll assume the defaults

                        foreach (var x in DefaultMedia)
                            yield return x;
                    }

                    foreach (var x in Root.GetElementCollection("Media", "Medium"))
                        yield return x;
                }
            }
            set { Root.SetElementCollection("Media", "Medium", value); }
        }

        /// <summary>
        /// Media followed by "ROS" when IncludeROS is true; virtual so subclasses can change the
        /// list.
        /// </summary>
        public virtual IEnumerable<string> MediaWithROS
        {
            get 
            {
                foreach (var x in Media)
                    yield return x;

                if (IncludeROS)
                    yield return "ROS";
            }
        }

        /// <summary>
        /// Wraps each name from MediaWithROS in a QueryMedium bound to this file, creating new
        /// objects on every enumeration.
        /// </summary>
        public IEnumerable<QueryMedium> QueryMediaWithROS
        {
            get
            {
                foreach (var x in MediaWithROS)
                {
                    var m = new QueryMedium(x, this);
                    yield return m;
                }
            }
        }

        /// <summary>
        /// Filters QueryMediaWithROS by name, so any medium whose name is exactly "ROS" is left
        /// out.
        /// </summary>
        public IEnumerable<QueryMedium> QueryMedia
        {
            get
            {
                foreach (var x in QueryMediaWithROS)
                    if (x.Name != "ROS")
                        yield return x;
            }
        }

        /// <summary>
        /// NoSplit never counts as a split, a time split counts only once a split date range is
        /// chosen, and every other split method counts as soon as it is selected.
        /// </summary>
        public bool HasSplit
        {
            get 
            {
                switch (SplitMethod)
                {
                    case SplitMethod.NoSplit: 
                        return false;
                    
                    case SplitMethod.SplitOnTime: 
                        return SplitDateRange.HasValue;
                    
                    default: 
                        return true;
                }
            }
        }

        /// <summary>
        /// True only for the time split with a range set; ComputedSplitSpan, ComputedTotalDateSpan
        /// and the primary and secondary spans check it before touching split dates.
        /// </summary>
        public bool HasTimeSplit
        {
            get 
            {
                return SplitMethod == SplitMethod.SplitOnTime && SplitDateRange.HasValue;
            }
        }

        /// <summary>
        /// Null when no split range is stored; AlterEgo's value is used when it is set.
        /// </summary>
        public DateRange? SplitDateRange
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SplitDateRange;

                return Root.GetElementNullableEnum<DateRange>("SplitDateRange"); 
            }
            set { Root.SetElement<DateRange>("SplitDateRange", value); } 
        }

        public DateTime? SplitStartDate
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SplitStartDate;

                return Root.GetElementDateTime("SplitStartDate"); 
            }
            set { Root.SetElement("SplitStartDate", value); }
        }

        public DateTime? SplitEndDate
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SplitEndDate;

                return Root.GetElementDateTime("SplitEndDate"); 
            }
            set { Root.SetElement("SplitEndDate", value); }
        }

        /// <summary>
        /// Reading Value on a null SplitDateRange throws InvalidOperationException, so callers
        /// reach this only after HasTimeSplit; the range computes the start from SplitStartDate and
        /// FirstDate.
        /// </summary>
        public DateTime RawComputedSplitStartDate
        {
            get { return SplitDateRange.Value.GetComputedStartDate(SplitStartDate, FirstDate); }
        }

        /// <summary>
        /// Like RawComputedSplitStartDate, this needs a split range and computes the end from
        /// SplitEndDate and LastDate.
        /// </summary>
        public DateTime RawComputedSplitEndDate
        {
            get { return SplitDateRange.Value.GetComputedEndDate(SplitEndDate, LastDate); }
        }

        /// <summary>
        /// Rounds the raw period inward to whole granularity units unless ApplyStatistics is true.
        /// Example with Week granularity: a Wednesday start moves forward to the next Sunday and a
        /// Wednesday end moves back to the previous Saturday.
        /// </summary>
        public override DateTimeSpan ComputedDateSpan
        {
            get 
            {
                var start = RawComputedStartDate;
                var end = RawComputedEndDate;

                start = RoundStartDate(start);
                end = RoundEndDate(end);

                return new DateTimeSpan(start, end);
            }
        }

        /// <summary>
        /// Null unless HasTimeSplit; otherwise the raw split dates rounded with the same rules as
        /// the period.
        /// </summary>
        public DateTimeSpan ComputedSplitSpan
        {
            get 
            {
                if (!HasTimeSplit)
                    return null;

                var start = RawComputedSplitStartDate;
                var end = RawComputedSplitEndDate;

                start = RoundStartDate(start);
                end = RoundEndDate(end);

                return new DateTimeSpan(start, end);
            }
        }

        /// <summary>
        /// Smallest span covering both the period and the split: the earlier start and the later
        /// end. Example: a period of January to March and a split of March to April give January to
        /// April; without a time split it is the period itself.
        /// </summary>
        public DateTimeSpan ComputedTotalDateSpan
        {
            get 
            {
                var period = ComputedDateSpan;

                if (!HasTimeSplit)
                    return period;

                var split = ComputedSplitSpan;
                var start1 = split.Start;
                var end1 = split.End;
                var start2 = period.Start;
                var end2 = period.End;

                if (start1 < start2)
                    start2 = start1;

                if (end1 > end2)
                    end2 = end1;

                return new DateTimeSpan(start2, end2);
            }
        }

        /// <summary>
        /// Without a time split this is the whole period; with one, the period is divided by the
        /// split span, and when that yields no primary part the secondary part is returned in its
        /// place.
        /// </summary>
        public DateTimeSpan PrimaryComputedDateSpan
        {
            get 
            { 
                var period = ComputedDateSpan;

                if (!HasTimeSplit)
                    return period;

                DateTimeSpan primary, secondary;
                period.Split(ComputedSplitSpan, out primary, out secondary);

                if (primary == null)
                    return secondary;

                return primary;
            }
        }

        /// <summary>
        /// Without a time split this returns the whole period, not null. With one it returns the
        /// secondary part of the division, or null when that part is what PrimaryComputedDateSpan
        /// already returned, so the same span is never shown as both.
        /// </summary>
        public DateTimeSpan SecondaryComputedDateSpan
        {
            get 
            { 
                var period = ComputedDateSpan;

                if (!HasTimeSplit)
                    return period;

                var split = ComputedSplitSpan;
                DateTimeSpan primary, secondary;
                period.Split(split, out primary, out secondary);

                if (PrimaryComputedDateSpan != null && PrimaryComputedDateSpan.Equals(secondary))
                    return null;

                return secondary;
            }
        }

        /// <summary>
        /// Dates are left unrounded when ApplyStatistics is true; otherwise RoundStartDate1
        /// applies.
        /// </summary>
        public DateTime RoundStartDate(DateTime date)
        {
            if (ApplyStatistics)
                return date;

            return RoundStartDate1(date);
        }

        /// <summary>
        /// Moves a start date forward to the next unit boundary: the 1st of the next month, the
        /// next Sunday, or unchanged for Day. Dates already on a boundary stay put.
        /// </summary>
        public DateTime RoundStartDate1(DateTime date)
        {
            switch (GranularityType)
            {
                case GranularityType.Month:
                    if (date.Day == 1)
                        return date;

                    if (date.Month == 12)
                        return new DateTime(date.Year + 1, 1, 1);

                    return new DateTime(date.Year, date.Month + 1, 1);

                case GranularityType.Week:
                    if (date.DayOfWeek == DayOfWeek.Sunday)
                        return date;

                    // Days to the next Sunday, e.g. Wednesday is 3 in DayOfWeek, so 7 - 3 = 4 days
                    // are added.
                    int diff = 7 - (int)date.DayOfWeek;
                    return date.AddDays(diff);

                case GranularityType.Year:
                    // Unlike Month and Week, Year rounds back to January 1 of the same year.
                    return new DateTime(date.Year, 1, 1);

                default:
                    return date;
            }
        }

        /// <summary>
        /// Dates are left unrounded when ApplyStatistics is true; otherwise RoundEndDate1 applies.
        /// </summary>
        public DateTime RoundEndDate(DateTime date)
        {
            if (ApplyStatistics)
                return date;

            return RoundEndDate1(date);
        }

        /// <summary>
        /// Moves an end date back to the end of the last complete unit: the previous Saturday or
        /// the last day of the previous month, unless the date already ends a unit; Year rounds
        /// forward to December 31.
        /// </summary>
        public DateTime RoundEndDate1(DateTime date)
        {
            switch (GranularityType)
            {
                case GranularityType.Week:
                    if (date.DayOfWeek == DayOfWeek.Saturday)
                        return date;

                    // Days back to the previous Saturday, e.g. Wednesday (3) goes back 4 days and
                    // Sunday (0) goes back 1.
                    int diff = -((int)date.DayOfWeek + 1);
                    return date.AddDays(diff);

                case GranularityType.Month:
                    if (date.Day == LastDayOfMonth(date))
                        return date;

                    if (date.Month == 1)
                        return new DateTime(date.Year - 1, 12, 31);

                    // The day before the 1st of this month is the last day of the previous month,
                    // e.g. any day in March before its last gives the last day of February.
                    return new DateTime(date.Year, date.Month, 1).AddDays(-1);

                case GranularityType.Year:
                    return new DateTime(date.Year, 12, 31);

                default:
                    return date;
            }
        }

        /// <summary>
        /// Takes the 1st of the month, adds one month and steps back a day; e.g. February of a leap
        /// year gives 29.
        /// </summary>
        public int LastDayOfMonth(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            var first2 = first.AddMonths(1);
            var first3 = first2.Subtract(new TimeSpan(1, 0, 0, 0));
            return first3.Day;
        }

        /// <summary>
        /// Same demo precedence as IncludeROP, using the archive's Statistics switch; it is forced
        /// off for one Branding.Name value, and otherwise comes from this file's element, default
        /// false.
        /// </summary>
        public bool ApplyStatistics
        {
            get 
            {
                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile.ApplyStatistics;

                if (DemoArchive != null && !DemoArchive.ArchiveFile.Statistics)
                    return DemoArchive.AnalyticsFile.ApplyStatistics;

                if (Branding.Name == Brand.Orange)
                    return false;

                return Root.GetElementBool("ApplyStatistics", false); 
            }
            set { Root.SetElement("ApplyStatistics", value); }
        }

        /// <summary>
        /// Differences and statistics are mutually exclusive, so this is always the opposite of
        /// ApplyStatistics.
        /// </summary>
        public bool IncludeDifferences
        {
            get
            {
                return !ApplyStatistics;
            }
        }

        /// <summary>
        /// True only when statistics are on and the granularity is Month or Week.
        /// </summary>
        public bool IncludeTTestDateDimension
        {
            get
            {
                return ApplyStatistics && (GranularityType == GranularityType.Month || GranularityType == GranularityType.Week);
            }
        }
        
        public bool UseUnsafeCategoryFilters
        {
            get { return Root.GetElementBool("UseUnsafeCategoryFilters", false); }
            set { Root.SetElement("UseUnsafeCategoryFilters", value); }
        }

        public bool IncludeSplitVerificationDimensions
        {
            get { return Root.GetElementBool("IncludeSplitVerificationDimensions", false); }
            set { Root.SetElement("IncludeSplitVerificationDimensions", value); }
        }

        public bool IncludeSectionEstimatedDataTables
        {
            get { return GetIncludeFlag("IncludeSectionEstimatedDataTables", false); }
            set { Root.SetElement("IncludeSectionEstimatedDataTables", value); }
        }

        /// <summary>
        /// Defaults to 10 when nothing is stored.
        /// </summary>
        public int NumberOfObservations
        {
            get { return Root.GetElementInt("NumberOfObservations", 10); }
            set { Root.SetElement("NumberOfObservations", value); }
        }

        public int MinPageviews
        {
            get { return Root.GetElementInt("MinPageviews", 0); }
            set { Root.SetElement("MinPageviews", value); }
        }

        /// <summary>
        /// Same demo precedence as IncludeROP, using the archive's AllSplits switch; one
        /// Branding.Name value forces NoSplit, and otherwise the stored method is used, default
        /// NoSplit.
        /// </summary>
        public SplitMethod SplitMethod
        {
            get 
            { 
                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile.SplitMethod;

                if (DemoArchive != null && !DemoArchive.ArchiveFile.AllSplits)
                    return DemoArchive.AnalyticsFile.SplitMethod;

                if (Branding.Name == Brand.Orange)
                    return BELRIDOR.WebAnalyticsLibrary.SplitMethod.NoSplit;

                return Root.GetElementEnum<SplitMethod>("SplitMethod", SplitMethod.NoSplit); 
            }
            set { Root.SetElement<SplitMethod>("SplitMethod", value); }
        }

        /// <summary>
        /// Defaults to 200 rows when nothing is stored.
        /// </summary>
        public int MaxRawTableRowCount
        {
            get { return Root.GetElementInt("MaxRawTableRowCount", 200); }
            set { Root.SetElement("MaxRawTableRowCount", value); }
        }

        public bool IncludeSectionContinents
        {
            get { return GetIncludeFlag("IncludeSectionContinents", true); }
            set { Root.SetElement("IncludeSectionContinents", value); }
        }

        public ChartType ContinentsComputedChartType { get { return ContinentsChartType ?? DefaultChartType; } }
        public ChartType? ContinentsChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("ContinentsChartType"); }
            set { Root.SetElement<ChartType>("ContinentsChartType", value); }
        }

        public bool IncludeSectionCountries
        {
            get { return GetIncludeFlag("IncludeSectionCountries", true); }
            set { Root.SetElement("IncludeSectionCountries", value); }
        }

        public ChartType CountriesComputedChartType { get { return CountriesChartType ?? DefaultChartType; } }
        public ChartType? CountriesChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("CountriesChartType"); }
            set { Root.SetElement<ChartType>("CountriesChartType", value); }
        }

        public bool IncludeSectionRegions
        {
            get { return GetIncludeFlag("IncludeSectionRegions", true); }
            set { Root.SetElement("IncludeSectionRegions", value); }
        }

        public ChartType RegionsComputedChartType { get { return RegionsChartType ?? DefaultChartType; } }
        public ChartType? RegionsChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("RegionsChartType"); }
            set { Root.SetElement<ChartType>("RegionsChartType", value); }
        }

        public bool IncludeSectionCities
        {
            get { return GetIncludeFlag("IncludeSectionCities", true); }
            set { Root.SetElement("IncludeSectionCities", value); }
        }

        public ChartType CitiesComputedChartType { get { return CitiesChartType ?? DefaultChartType; } }
        public ChartType? CitiesChartType
        {
            get { return Root.GetElementNullableEnum<ChartType>("CitiesChartType"); }
            set { Root.SetElement<ChartType>("CitiesChartType", value); }
        }

        /// <summary>
        /// Same precedence as IncludeROP, using the archive's ROW switch; defaults to true.
        /// </summary>
        public bool IncludeROW
        {
            get 
            {
                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile.IncludeROW;

                if (DemoArchive != null && !DemoArchive.ArchiveFile.ROW)
                    return DemoArchive.AnalyticsFile.IncludeROW;

                return Root.GetElementBool("IncludeROW", true); 
            }
            set { Root.SetElement("IncludeROW", value); }
        }

        /// <summary>
        /// Stored as a comma-separated list with quoting, so entries containing commas survive a
        /// round trip; AlterEgo's list is used when it is set.
        /// </summary>
        public IEnumerable<string> Countries
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.Countries;

                return Root.GetElementStringList("Countries", StringParseMethod.SplitOnCommaQuoted); 
            }
            set { Root.SetElement("Countries", new StringList(value, StringParseMethod.SplitOnCommaQuoted)); }
        }

        public IEnumerable<string> Continents
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.Continents;

                return Root.GetElementStringList("Continents", StringParseMethod.SplitOnCommaQuoted); 
            }
            set { Root.SetElement("Continents", new StringList(value, StringParseMethod.SplitOnCommaQuoted)); }
        }

        public IEnumerable<string> Cities
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.Cities;

                return Root.GetElementStringList("Cities", StringParseMethod.SplitOnCommaQuoted); 
            }
            set { Root.SetElement("Cities", new StringList(value, StringParseMethod.SplitOnCommaQuoted)); }
        }

        public IEnumerable<string> Regions
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.Regions;

                return Root.GetElementStringList("Regions", StringParseMethod.SplitOnCommaQuoted); 
            }
            set { Root.SetElement("Regions", new StringList(value, StringParseMethod.SplitOnCommaQuoted)); }
        }

        /// <summary>
        /// True as soon as any of the four geo lists has a first entry that is not null.
        /// </summary>
        public bool HasGeos
        {
            get
            {
                if (Continents.FirstOrDefault() != null)
                    return true;
                if (Countries.FirstOrDefault() != null)
                    return true;
                if (Regions.FirstOrDefault() != null)
                    return true;
                if (Cities.FirstOrDefault() != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Every selected geo as a UIRegion tagged with its level, in continent, country, region,
        /// city order.
        /// </summary>
        public IEnumerable<UIRegion> UIGeoList
        {
            get
            {
                foreach (var c in Continents)
                    yield return new UIRegion(UIRegion.RegionType.Continent, c, this);

                foreach (var c in Countries)
                    yield return new UIRegion(UIRegion.RegionType.Country, c, this);

                foreach (var r in Regions)
                    yield return new UIRegion(UIRegion.RegionType.Region, r, this);

                foreach (var c in Cities)
                    yield return new UIRegion(UIRegion.RegionType.City, c, this);
            }
        }

        public IEnumerable<UIRegion> UIGeoListWithROW
        {
            get
            {
                // Sorted by name across all levels, with ROW added after the sorted entries.
                foreach (var x in UIGeoList.OrderBy(p => p.Name))
                    yield return x;

                if (IncludeROW)
                    yield return new UIRegion(UIRegion.RegionType.ROW, "ROW", this);
            }
        }

        /// <summary>
        /// Plain geo names in continent, country, region, city order, with no level tag.
        /// </summary>
        public IEnumerable<string> AllGeos
        {
            get
            {
                foreach (var c in Continents)
                    yield return c;

                foreach (var c in Countries)
                    yield return c;

                foreach (var c in Regions)
                    yield return c;

                foreach (var c in Cities)
                    yield return c;
            }
        }

        public IEnumerable<string> AllGeosWithROW
        {
            get
            {
                foreach (var x in AllGeos)
                    yield return x;

                if (IncludeROW)
                    yield return "ROW";
            }
        }

        /// <summary>
        /// Falls back to a column chart when no default chart type is stored.
        /// </summary>
        public ChartType DefaultChartType { get { return Root.GetElementEnum<ChartType>("DefaultChartType", ChartType.Column); } set { Root.SetElementValue("DefaultChartType", value); } }
        
        /// <summary>
        /// Width and height are kept as text, defaulting to "680" and "400", and turned into pixels
        /// by ComputedChartWidth and ComputedChartHeight.
        /// </summary>
        public string DefaultChartWidth { get { return Root.GetElementString("DefaultChartWidth", "680"); } set { Root.SetElementValue("DefaultChartWidth", value); } }
        public string DefaultChartHeight { get { return Root.GetElementString("DefaultChartHeight", "400"); } set { Root.SetElementValue("DefaultChartHeight", value); } }

        /// <summary>
        /// Parses DefaultChartWidth through Value and GetPixelValue on every read.
        /// </summary>
        public double ComputedChartWidth
        {
            get
            {
                return (new Value(DefaultChartWidth)).GetPixelValue(100);
            }
        }

        public double ComputedChartHeight
        {
            get
            {
                return (new Value(DefaultChartHeight)).GetPixelValue(100);
            }
        }

        public bool IncludeSectionPageViewsGeos
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsGeos", true); }
            set { Root.SetElement("IncludeSectionPageViewsGeos", value); }
        }

        public bool IncludeSectionPageViewsSources
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsSources", true); }
            set { Root.SetElement("IncludeSectionPageViewsSources", value); }
        }

        public bool IncludeSectionPageViewsVisitTypes
        {
            get { return GetIncludeFlag("IncludeSectionPageViewsVisitTypes", true); }
            set { Root.SetElement("IncludeSectionPageViewsVisitTypes", value); }
        }

        public bool IncludeSectionSiteProfileSourcesAndRegions
        {
            get { return GetIncludeFlag("IncludeSectionSiteProfileSourcesAndRegions", true); }
            set { Root.SetElement("IncludeSectionSiteProfileSourcesAndRegions", value); }
        }

        public bool IncludeSectionSiteProfileTypesAndRegions
        {
            get { return GetIncludeFlag("IncludeSectionSiteProfileTypesAndRegions", true); }
            set { Root.SetElement("IncludeSectionSiteProfileTypesAndRegions", value); }
        }

        public bool IncludeSectionSiteProfileTypesAndSources
        {
            get { return GetIncludeFlag("IncludeSectionSiteProfileTypesAndSources", true); }
            set { Root.SetElement("IncludeSectionSiteProfileTypesAndSources", value); }
        }

        /// <summary>
        /// Concatenates provider, feed, period, granularity, split method, split span, media, pages
        /// and geos into one string and returns the hexadecimal form of its String.GetHashCode, so
        /// a change to any of these parts of the selection normally changes the result.
        /// </summary>
        public string CurrentSelectionHash
        {
            get
            {
                string s = Provider + Feed + ComputedDateSpan +
                    Granularity + SplitMethod + (ComputedSplitSpan != null ? ComputedSplitSpan.ToString() : "") +
                    UIMediaWithoutROSSingleLine + UIPagesSingleLine + new StringList(AllGeosWithROW, StringParseMethod.SplitOnLines | StringParseMethod.NoTrim);

                return s.GetHashCode().ToString("x");
            }
        }

        /// <summary>
        /// Hash persisted with the file, read from AlterEgo when it is set, for comparison against
        /// CurrentSelectionHash.
        /// </summary>
        public string StoredSelectionHash
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.StoredSelectionHash;

                return Root.GetElementString("StoredSelectionHash", null); 
            }
            set { Root.SetElement("StoredSelectionHash", value); }
        }

        /// <summary>
        /// Held in memory only and not written to Root; UITimeSlotCount shows nothing while it is
        /// null.
        /// </summary>
        public int? SelectionTimeSlotCount { get; set; }

        /// <summary>
        /// Total visits of the current selection, the denominator of every header percentage;
        /// AlterEgo's value is used when it is set, and 0 when nothing is stored, which makes the
        /// headers skip their percentages.
        /// </summary>
        public int SelectionVisits 
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionVisits;

                return Root.GetElementInt("SelectionVisits", 0); 
            }
            set { Root.SetElement("SelectionVisits", value); }
        }

        /// <summary>
        /// Stored pageview count of the selection, 0 when absent, taken from AlterEgo when it is
        /// set.
        /// </summary>
        public int SelectionPageviews 
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionPageviews;

                return Root.GetElementInt("SelectionPageviews", 0); 
            }
            set { Root.SetElement("SelectionPageviews", value); }
        }

        /// <summary>
        /// Visits on the base side of a time split, used for the base percentage in UITime and
        /// UIBaseHeader.
        /// </summary>
        public int SelectionBaseVisits 
        {
            get 
            { 
                if (AlterEgo != null)
                    return AlterEgo.SelectionBaseVisits;

                return Root.GetElementInt("SelectionBaseVisits", 0); 
            }
            set { Root.SetElement("SelectionBaseVisits", value); }
        }

        /// <summary>
        /// Visits on the split side of a time split, used for the split percentage in UITime and
        /// UISplitHeader.
        /// </summary>
        public int SelectionSplitVisits 
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionSplitVisits;

                return Root.GetElementInt("SelectionSplitVisits", 0); 
            }
            set { Root.SetElement("SelectionSplitVisits", value); }
        }

        /// <summary>
        /// Visits counted as bouncers, used for the bouncer split headers.
        /// </summary>
        public int SelectionBouncerVisits
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionBouncerVisits;

                return Root.GetElementInt("SelectionBouncerVisits", 0); 
            }
            set { Root.SetElement("SelectionBouncerVisits", value); }
        }

        /// <summary>
        /// Visits counted as TenPlusers, used for the TenPlusers split headers.
        /// </summary>
        public int SelectionTenPluserVisits
        {
            get 
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionTenPluserVisits;

                return Root.GetElementInt("SelectionTenPluserVisits", 0); 
            }
            set { Root.SetElement("SelectionTenPluserVisits", value); }
        }

        /// <summary>
        /// Visits per medium, including a ROS entry read by the source split headers; cached in
        /// _mSelectionMediaVisits on first read like PageTitles, with AlterEgo's dictionary used
        /// when it is set.
        /// </summary>
        public Dictionary<string, int> SelectionMediaVisits 
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionMediaVisits;

                if (_mSelectionMediaVisits != null)
                    return _mSelectionMediaVisits;
                _mSelectionMediaVisits = Root.GetElementDictionary<int>("SelectionMediaVisits");
                return _mSelectionMediaVisits;
            }
            set
            {
                _mSelectionMediaVisits = value;
                Root.SetElement("SelectionMediaVisits", value);
            }
        }
        /// <summary>
        /// Cache for SelectionMediaVisits; null until the property is first read or set.
        /// </summary>
        private Dictionary<string, int> _mSelectionMediaVisits = null;

        /// <summary>
        /// Visits per geo, including a ROW entry read by the geo split headers; cached in
        /// _mSelectionRegionVisits the same way.
        /// </summary>
        public Dictionary<string, int> SelectionRegionVisits 
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionRegionVisits;

                if (_mSelectionRegionVisits != null)
                    return _mSelectionRegionVisits;
                _mSelectionRegionVisits = Root.GetElementDictionary<int>("SelectionRegionVisits");
                return _mSelectionRegionVisits;
            }
            set
            {
                _mSelectionRegionVisits = value;
                Root.SetElement("SelectionRegionVisits", value);
            }
        }
        /// <summary>
        /// Cache for SelectionRegionVisits; null until the property is first read or set.
        /// </summary>
        private Dictionary<string, int> _mSelectionRegionVisits = null;

        /// <summary>
        /// Visits per page, including a ROP entry read by the page split headers; cached in
        /// _mSelectionPageVisits the same way.
        /// </summary>
        public Dictionary<string, int> SelectionPageVisits
        {
            get
            {
                if (AlterEgo != null)
                    return AlterEgo.SelectionPageVisits;

                if (_mSelectionPageVisits != null)
                    return _mSelectionPageVisits;
                _mSelectionPageVisits = Root.GetElementDictionary<int>("SelectionPageVisits");
                return _mSelectionPageVisits;
            }
            set
            {
                _mSelectionPageVisits = value;
                Root.SetElement("SelectionPageVisits", value);
            }
        }
        /// <summary>
        /// Cache for SelectionPageVisits; null until the property is first read or set.
        /// </summary>
        private Dictionary<string, int> _mSelectionPageVisits = null;

        /// <summary>
        /// Public lock object that AddPageTitle and the split headers hold while they update or
        /// read the shared dictionaries.
        /// </summary>
        public object DownloadLock = new object();

        /// <summary>
        /// The parameterless constructor and the one taking an XDocument both pass straight to
        /// WebBaseFile.
        /// </summary>
        public WebAnalyticsFile() { }
        public WebAnalyticsFile(XDocument doc) : base(doc) { }
    }
}
