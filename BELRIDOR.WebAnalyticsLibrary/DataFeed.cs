/*
 * Downloads Google Analytics data-feed reports over HTTP, turns their Atom XML into ReportTable
 * objects and reduces them to the summaries and selection statistics a WebAnalyticsFile needs. The
 * Try* and Download* methods build a QueryBuilder from the file and call DownloadDataTable, which
 * goes through DownloadDataTableInChunks to DownloadDataTable1. Along the way each query is looked
 * up in an on-disk table cache, or in a read archive, before a request is sent with the token that
 * TryLogin stored on the Account. Results land in properties such as Media, Countries, TopPages
 * and PageCategories. The GetXOfInterest methods then filter those properties. Cache files are
 * guarded by a lock on typeof(TableCacheFile), and selection statistics are published under the
 * file's DownloadLock.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.OpenOfficeLibrary;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using System.Xml;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// Holds both settings (thresholds, report flags, cache and archive) and the results of the
	/// last downloads. Every Try* method except TryDownloadSelectionStats reports failure by
	/// returning false and putting the exception in ExecContext.LastException, rather than
	/// throwing.
	/// </summary>
	public class DataFeed : Controller
	{
		/// <summary>
		/// Default for MinVisits. TryDownloadMediumData keeps only media with more visits than
		/// this, and TryDownloadGeoData passes it to SetMinVisitsFilter, unless forGreatSelect
		/// overrides it.
		/// </summary>
		int _mMinVisits = 1000;
		/// <summary>
		/// Default for MinViewCount, written into the page queries as a "pageviews greater than"
		/// filter.
		/// </summary>
		int _mMinViewCount = 1000;
		/// <summary>
		/// Password from the last TryLogin call. DownloadDataTable1 passes it back to TryLogin when
		/// a request is answered with 401 Unauthorized.
		/// </summary>
		string _mLastPassword;
		/// <summary>
		/// Default for MaxDepth. It sets both how many folder-depth queries TryDownloadPageData
		/// sends and the deepest category it keeps.
		/// </summary>
		int _mMaxDepth = 10;
        ReportTableSet _mPageCategoriesCache = new ReportTableSet();
        /// <summary>
        /// Prefix of every cache folder name. Changing it makes GetCacheFolder point at a new
        /// folder, so tables cached under the old prefix are no longer found.
        /// </summary>
        static string _smCacheVersion = "_v9";
        /// <summary>
        /// Parses the raw query string so the chunked download can rewrite its start index and page
        /// size.
        /// </summary>
        public ReportTable DownloadDataTableInChunks(string rawquery, string name, string longname)
        {
            var qb = new QueryBuilder(rawquery);
            return DownloadDataTableInChunks(qb, name, longname);
        }
        /// <summary>
        /// Returns the whole result of a query by requesting it page by page. It first looks up the
        /// caller's query in the cache. On a miss it calls DownloadDataTable1 for each page and
        /// appends every page to the first one. A combined table is stored under the original query
        /// only when more than one page was needed. It returns null when Disabled is set.
        /// </summary>
        public ReportTable DownloadDataTableInChunks(QueryBuilder qb, string name, string longname)
        {
            // The query text is captured before the paging parameters are written into qb, so the
            // cache lookup and the final save both use the caller's query.
            var rawquery = qb.ToString();

            if (Disabled)
                return null;

            ReportTable result;

			// A hit here returns a table that an earlier call already combined, so no page is
			// requested at all.
			if (EnableCache)
            {
                result = GetCache(rawquery, name, longname);
                if (result != null)
					return result;
			}
            ReportTable combined = null;
            int startNumber = 1;
            int sizeNumber = ChunkSize;
            int chunks = 0;
            bool doAnotherChunk = true;

            bool chunkingEnabled = false;

            // Paging is on only when the caller left MaxResults unset or set it to ChunkSize. For
            // example, TryDownloadFirstEntry sets MaxResults to 1, so its query is sent once,
            // exactly as given.
            if ((qb.MaxResults == ChunkSize && qb.MaxResults != null) || qb.MaxResults == null)
                chunkingEnabled = true;

            DateTime firstTime = DateTime.Now;

            // Trace with ChunkSize 10000 and 23000 matching rows: requests start at 1, 10001 and
            // 20001; the third returns 3000 rows, which ends the loop with chunks = 3 and
            // startNumber = 30001.
            while (doAnotherChunk)
            {
                if (chunkingEnabled)
                {
                    // The start index is 1-based, and each later page starts right after the rows
                    // already requested.
                    qb.StartIndex = startNumber;
                    qb.MaxResults = sizeNumber;
                }

                // Each page is cached on its own (cache is true), under its own query, including
                // its start index.
                var temp = DownloadDataTable1(qb.ToString(), name, longname, true);

                // A full page means more rows may follow. A short or empty page ends the loop.
                // With exactly 20000 rows, a third request returns 0 rows and stops it. In archive
                // mode DownloadDataTable1 returns an empty table, which also stops the loop after
                // one pass.
                doAnotherChunk = (temp.Rows.Count == sizeNumber);
                if (!chunkingEnabled)
                    doAnotherChunk = false;

                if (combined == null)
                {
                    // The first page becomes the result object itself. IsCombined marks it so the
                    // flag is saved with its cache description.
                    combined = temp;
                    temp.IsCombined = true;
                }
                else
                {
                    combined.Append(temp);
                }
                
                chunks++;
                startNumber += sizeNumber;
            }
            // The time covers every page, including pages served from the cache.
            combined.DownloadTime = DateTime.Now - firstTime;
            // A single-page result is already saved by DownloadDataTable1, and GetCacheFiles drops
            // start index 1 and a page size of 10000 from the key. So with the default ChunkSize
            // that page already sits under the same key the caller's query would use.
            if (chunks > 1)
                if (chunkingEnabled)
                {
                    combined.SourceQuery = rawquery;
                    SaveCache(combined);
                }
            return combined;
        }

        /// <summary>
        /// Raw per-medium visit rows as downloaded. Media holds the summary GetMedia builds from
        /// them.
        /// </summary>
        public ReportTable MediumData { get; set; }
        public ReportTable Media { get; set; }
        /// <summary>
        /// Downloads visits per traffic medium for the file's date range and sets MediumData and
        /// Media. It returns false, with the exception in ExecContext.LastException, if any step
        /// throws.
        /// </summary>
        public bool TryDownloadMediumData(OverTime overtime, WebAnalyticsFile file, bool forGreatSelect)
        {
            ExecContext.LastException = null;
            // For OverTime.All, SetGreatSelectDates can only start at the first entry date once
            // that date is known, so it is fetched first when missing.
            if (!FirstEntryDate.HasValue && overtime == OverTime.All)
            {
                TryDownloadFirstEntry(file);
            }

            try
            {
                var minVisits = MinVisits;
                // The great-select mode lowers the visit threshold to 1 and caps the rows at 100,
                // whatever MinVisits and MaxEntries hold.
                if (forGreatSelect)
                    minVisits = 1;

                var maxEntries = MaxEntries;
                if (forGreatSelect)
                    maxEntries = 100;

                ExecContext.SetStatus("Downloading sources".Ellipses());
                var qb = file.GetRawQuery("");

                SetGreatSelectDates(overtime, qb, file);

                qb.SetSingleDimension("ga:medium");
                qb.SetMetrics("ga:visits");
                qb.AddFilter("ga:visits", Op.GreaterThan, "" + minVisits);
                qb.SetMaxNumberOfObservations("ga:visits", maxEntries);
                var dt = DownloadDataTable(qb.ToString(), "GreatSelect - Media", null);

                // Both properties are set only after a successful download. On failure they keep
                // their previous values.
                MediumData = dt;
                Media = GetMedia(dt);
                dt.Dump();
                return true;
            }
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }
        }
        /// <summary>
        /// Builds a four-column summary table from rows holding ga:medium and ga:visits: one row
        /// per distinct medium, with its summed visits and its whole-number share of all visits.
        /// Example: rows with 600, 300 and 100 visits give 60, 30 and 10 percent. IsSelected is
        /// added but left unset.
        /// </summary>
        public ReportTable GetMedia(ReportTable dt)
        {
            var what = "ga:medium";
            var dt2 = new ReportTable("Media");
            dt2.Columns.Add("IsSelected", typeof(bool));
            dt2.Columns.Add("Name");
            dt2.Columns.Add("Visits", typeof(int));
            dt2.Columns.Add("Percent", typeof(int));

            var vals = from DataRow p in dt.DataRows
                       select p.Field<string>(what);

            vals = vals.Distinct();

            // The grand total is the sum, over the distinct names, of each name's visits. This
            // equals the sum over all rows, since every row belongs to exactly one name.
            int grandTotalVisitCount = vals.Sum(x =>
                                                dt.DataRows.Where(p => p.Field<string>(what) == x)
                                                    .Sum(p => p.Field<int>("ga:visits")));

            foreach (string v in vals)
            {
                var dr2 = dt2.Rows.Add();
                dr2["Name"] = v;

                var totalVisits = dt.DataRows.Where(p => p.Field<string>(what) == v).Sum(p => p.Field<int>("ga:visits"));

                dr2["Visits"] = totalVisits;

                // The cast truncates, so shares can add up to less than 100: 333, 333 and 334
                // visits give 33, 33 and 33. An empty input adds no rows, so the division is never
                // reached with a zero total.
                dr2["Percent"] = (int)(100.0f * ((float)totalVisits / (float)grandTotalVisitCount));
            }
            // Orders by visits, largest first, with ties ordered by name. The GetXOfInterest
            // methods rely on this when they take the first row.
            dt2.Sort("Visits DESC, Name");
            return dt2;
        }
		public DataFeed()
		{
            // The chunk size of 10000 matches the page size that GetCacheFiles strips from cache
            // keys.
            ChunkSize = 10000;

            Provider = Provider.Google;
			EnableCache = true;
            
            // Only the category download is on by default. Top, exit and landing pages must be
            // switched on.
            DownloadCategories = true;
            DownloadExitPages = false;
            DownloadTopPages = false;
            DownloadLandingPages = false;
        }
		public bool GalsarixSelect { get; set; }
		/// <summary>The name ServerSettingsDialogPage (its "EdmanSelect" wizard button) gives GalsarixSelect.</summary>
		public bool EdmanSelect { get { return GalsarixSelect; } set { GalsarixSelect = value; } }
        public DateRange SplitDateRangeOfInterest { get; set; }
		public DateRange? DateRangeOfInterest { get; set; }
		/// <summary>
		/// Set by TryDownloadFirstEntry. When it has a value, OverTime.All queries run from this
		/// date to today.
		/// </summary>
		public DateTime? FirstEntryDate { get; set; }
        public DateTime? LastEntryDate { get; set; }

		/// <summary>
		/// Lifetime totals filled by TryDownloadFirstEntry and copied to the file's Lifetime*
		/// properties.
		/// </summary>
		public int? TotalVisits { get; set; }
		public int? TotalUniqueVisits { get; set; }
		public int? TotalPageviews { get; set; }

		public DateTime? StartDateOfInterest { get; set; }
		public DateTime? EndDateOfInterest { get; set; }
		/// <summary>
		/// These flags choose which page reports TryDownloadPageData fetches. forGreatSelect also
		/// forces the folder and top-page downloads, but turning folders into PageCategories
		/// depends on DownloadCategories alone.
		/// </summary>
		public bool DownloadCategories { get; set; }
		public bool DownloadLandingPages { get; set; }
		public bool DownloadTopPages { get; set; }
		public bool DownloadExitPages { get; set; }
		/// <summary>
		/// Converts an Atom data-feed document into a new table and keeps it in LastDataTable. The
		/// dimension and metric fields of the first entry define the columns, and each entry
		/// becomes one row. A feed with no entries gives a table with no columns and no rows.
		/// </summary>
		ReportTable ParseDataDocument(XDocument doc)
        {
            LastDataTable = new ReportTable("Data");

            // The data feed puts dimensions and metrics in the analytics namespace and entries in
            // the Atom namespace, so plain local names would match nothing.
            XName dimnm = XName.Get("{http://schemas.google.com/analytics/2009}dimension");
			XName metnm = XName.Get("{http://schemas.google.com/analytics/2009}metric");
			XName entnm = XName.Get("{http://www.w3.org/2005/Atom}entry");

			var entries = doc.Root.Elements(entnm);

			var first = entries.FirstOrDefault();
			if (first != null)
			{
				// Only the first entry is read for the schema. Columns come in the order its
				// dimension and metric elements appear, and both kinds are typed by ParseType in
				// the same way.
				foreach (var field in first.Elements())
				{
					if (field.Name == dimnm || field.Name == metnm)
					{
						string nm = field.GetString("name");
						field.GetString("value");
						string ty = field.GetString("type");
						if (field.Name == dimnm)
						{
							DataColumn dc = new DataColumn(nm);
							dc.DataType = ParseType(nm, ty);
							LastDataTable.Columns.Add(dc);
						}
						else if (field.Name == metnm)
						{
							DataColumn dc = new DataColumn(nm);
							dc.DataType = ParseType(nm, ty);
							LastDataTable.Columns.Add(dc);
						}
					}
				}
			}

			foreach (var entry in entries)
			{
				DataRow dr = LastDataTable.Rows.Add();
				// Fields are assigned by column name, so every entry has to carry the field names
				// seen in the first one.
				foreach (var field in entry.Elements())
				{
					if (field.Name == dimnm || field.Name == metnm)
					{
						string nm = field.GetString("name");
						string valu = field.GetString("value");
						string ty = field.GetString("type");
						// The feed's "(not set)" marker is turned into null before conversion, so
						// it is never stored as a literal name.
						if (valu == "(not set)")
							valu = null;

						// ParseValueType must give each value the same type ParseType gave its
						// column, or the assignment fails.
						dr[nm] = ParseValueType(nm, ty, valu);		
					}
				}
			}
            return LastDataTable;
		}
		/// <summary>
		/// Maps a feed type name to a column type. Six known columns that can arrive without a type
		/// get "integer" or "time" here. With no type at all the column is a string.
		/// </summary>
		Type ParseType(string colname, string type)
		{
            if (type == null && colname == "ga:hour")
                type = "integer";
            else if (type == null && colname == "ga:pageDepth")
                type = "integer";
            else if (type == null && colname == "ga:visitCount")
                type = "integer";
            else if (type == null && colname == "ga:daysSinceLastVisit")
                type = "integer";
            else if (type == null && colname == "ga:timeOnPage")
                type = "time";
            else if (type == null && colname == "ga:timeOnSite")
                type = "time";

			// Anything that IsNull treats as missing, after the fallbacks above, makes the column
			// a plain string.
			if (type.IsNull())
				return typeof(string);
			if (type == "integer")
				return typeof(int);
			else if (type == "time")
				return typeof(double);
			else if (type == "date")
				return typeof(DateTime);
			// An unlisted type name throws. When this runs inside DownloadDataTable1, that
			// exception is wrapped in a DownloadException.
			throw new NotSupportedException();
		}
		/// <summary>
		/// Converts one field value using the same name-to-type fallbacks as ParseType. The two
		/// lists have to be changed together.
		/// </summary>
		object ParseValueType(string colname, string type, string value)
		{
            if (type == null && colname == "ga:hour")
                type = "integer";
            else if (type == null && colname == "ga:pageDepth")
                type = "integer";
            else if (type == null && colname == "ga:visitCount")
                type = "integer";
            else if (type == null && colname == "ga:daysSinceLastVisit")
                type = "integer";
            else if (type == null && colname == "ga:timeOnPage")
                type = "time";
            else if (type == null && colname == "ga:timeOnSite")
                type = "time";

            if (type.IsNull())
                return value;
            // Integers and times are converted with 0 passed as the fallback. Dates use
            // GetDateTimeValue with no fallback argument.
            if (type == "integer")
                return value.GetIntValue(0);
			else if (type == "time")
				return value.GetDoubleValue(0);
			else if (type == "date")
				return value.GetDateTimeValue();

			throw new NotSupportedException();
		}
		/// <summary>
		/// Refreshes the file's selection statistics when a live login exists. Without a token,
		/// with the "archive" token or when Disabled is set, it does nothing and still returns
		/// true. Any exception gives false without being recorded.
		/// </summary>
		public bool TryDownloadSelectionStats(WebAnalyticsFile file)
		{
            // CacheId is set first so every download below reads and writes the file's own cache
            // folder. The setter also bumps ChangeCount.
            this.CacheId = file.CacheId;

            try
            {
                if (this.LoginToken != null && this.LoginToken != "archive" && !this.Disabled)
                {
                    // A changed basic hash means the first and last dates and lifetime totals
                    // belong to other settings, so they are fetched again before the selection
                    // statistics.
                    if (file.StoredBasicHash != file.CurrentBasicHash)
                    {
                        TryDownloadFirstEntry(file);
                    }
                    DownloadSelectionStats(file);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
		}
        /// <summary>
        /// Skips the download only when time slots have already been counted and the stored
        /// selection hash still matches the current one. Otherwise it recomputes everything.
        /// </summary>
        public void AssureSelectionStats(WebAnalyticsFile file)
        {
            if (file.SelectionTimeSlotCount > 0 && file.SelectionTimeSlotCount != null && file.StoredSelectionHash == file.CurrentSelectionHash)
                return;
            DownloadSelectionStats(file);
        }
        /// <summary>
        /// Sends one totals query, then, for split-on-time files, queries for the primary,
        /// secondary and split spans. It then queries each medium, region, page or category,
        /// bouncers and ten-plusers, and stores each result on the file. The stored hash is written
        /// last, so a run that throws part-way leaves the old hash and AssureSelectionStats will
        /// run it again.
        /// </summary>
        public void DownloadSelectionStats(WebAnalyticsFile file)
        {
			// This is a hash value to verify that the selection statistics are up to date
            lock (file.DownloadLock)
            {
                // Clearing under the lock lets other threads see the statistics as missing, rather
                // than stale, while they are recomputed.
                file.SelectionRegionVisits = null;
                file.SelectionPageVisits = null;
                file.SelectionMediaVisits = null;
                file.SelectionTimeSlotCount = null;
            }

            // The hash is taken before any download, so a selection changed during the run is
            // stored with its old hash and gets recomputed next time.
            var csh = file.CurrentSelectionHash;


            // A date span that ends before it starts is treated as settled: the hash is stored and
            // the statistics stay null.
            if (file.ComputedDateSpan.Start > file.ComputedDateSpan.End)
            {
                // ignore
                file.StoredSelectionHash = csh;
                return;
            }

            bool todayIsIncluded;
            var outcome = file.GetTimeRangeTimes(out todayIsIncluded);
            // The slot count is set before any query runs, so AssureSelectionStats can see a count
            // greater than 0 even when a later download fails. In that case the hash check still
            // decides.
            file.SelectionTimeSlotCount = outcome.Count();

            QueryBuilder qb = null;
            if (file.SplitMethod == SplitMethod.SplitOnTime)
            {
                // A time-split file is queried over its total date range here, and the primary,
                // secondary and split spans are narrowed one by one below.
                qb = file.GetRawQueryWithTotalDates("");
            }
            else
            {
                qb = file.GetRawQuery("");
            }
            // Both metrics are set once on the base builder, so every sub-query built from it
            // returns visits and pageviews.
            qb.SetMetrics(new string[] { "ga:visits", "ga:pageviews" });

            int grandTotalVisitCount = 0;

            // Grand total visit count
            {
                // Each sub-query parses a fresh builder from the base query text, so a filter
                // added for one item never carries over into the next.
                var qb2 = new QueryBuilder(qb.ToString());
                var dt = DownloadDataTable(qb2, "Selection - Totals", null);
                if (dt.DataRows.FirstOrDefault() != null)
                {
                    grandTotalVisitCount = dt.DataRows.First().Get<int>("ga:visits");
                    file.SelectionVisits = grandTotalVisitCount;
                    var allPageviews = dt.DataRows.First().Get<int>("ga:pageviews");
                    lock (file.DownloadLock)
                    {
                        file.SelectionPageviews = allPageviews;
                    }
                }
            }

            // Base visits are the sum of the primary and, if present, secondary spans. The split
            // span goes into SelectionSplitVisits instead.
            file.SelectionBaseVisits = 0;

            if (file.SplitMethod == SplitMethod.SplitOnTime)
            {
                {
                    var qb2 = new QueryBuilder(qb.ToString());
                    qb2.StartDate = file.PrimaryComputedDateSpan.Start;
                    qb2.EndDate = file.PrimaryComputedDateSpan.End;
                    var dt = DownloadDataTable(qb2, "Selection - Primary", null);
                    if (dt.DataRows.FirstOrDefault() != null)
                    {
                        file.SelectionBaseVisits += dt.DataRows.First().Get<int>("ga:visits");
                    }
                }
                // A null secondary or split span skips its query, and that span adds nothing.
                if (file.SecondaryComputedDateSpan != null)
                {
                    var qb2 = new QueryBuilder(qb.ToString());
                    qb2.StartDate = file.SecondaryComputedDateSpan.Start;
                    qb2.EndDate = file.SecondaryComputedDateSpan.End;
                    var dt = DownloadDataTable(qb2, "Selection - Secondary", null);
                    if (dt.DataRows.FirstOrDefault() != null)
                    {
                        file.SelectionBaseVisits += dt.DataRows.First().Get<int>("ga:visits");
                    }
                }
                if (file.ComputedSplitSpan != null)
                {
                    var qb2 = new QueryBuilder(qb.ToString());
                    qb2.StartDate = file.ComputedSplitSpan.Start;
                    qb2.EndDate = file.ComputedSplitSpan.End;
                    var dt = DownloadDataTable(qb2, "Selection - Split", null);
                    if (dt.DataRows.FirstOrDefault() != null)
                    {
                        file.SelectionSplitVisits = dt.DataRows.First().Get<int>("ga:visits");
                    }
                }
            }
			// Media
			Dictionary<string, int> mediaVisits = new Dictionary<string, int>();

			int summedMediaVisitCount = 0;
            // One query per selected medium, each adding only that medium's filter to the base
            // query.
            foreach (QueryMedium selectedMedium in file.QueryMedia)
            {
                var qb2 = new QueryBuilder(qb.ToString());
                qb2.SetMediumFilter(selectedMedium);

                var dt = DownloadDataTable(qb2, "Selection - {0}".Fmt(selectedMedium.UIName), null);

                int mediaVisit = 0;

                if (dt.DataRows.FirstOrDefault() != null)
                {
                    mediaVisit = dt.DataRows.First().Get<int>("ga:visits");
                }

                summedMediaVisitCount += mediaVisit;
                mediaVisits[selectedMedium.Name] = mediaVisit;
            }
			// "ROS" holds the visits that no selected medium accounts for. With 1000 total visits
			// and media of 600 and 250, it is 150. Nothing clamps this value, so overlapping
			// filters can make it negative.
			mediaVisits["ROS"] = grandTotalVisitCount - summedMediaVisitCount;
            lock (file.DownloadLock)
            {
                file.SelectionMediaVisits = mediaVisits;
            }

            // Regions
            Dictionary<string, int> regionVisits = new Dictionary<string, int>();
            int sumRegionVisitCount = 0;
            // Regions are keyed by their ToString text, and each query includes only that region.
            foreach (UIRegion region in file.UIGeoList)
            {
                var qb2 = new QueryBuilder(qb.ToString());
                qb2.SetGeoFilter(FilterType.Include, region);
                var dt = DownloadDataTable(qb2, "Selection - {0}".Fmt(region.Name), null);
                int regionVisit = 0;
                if (dt.DataRows.FirstOrDefault() != null)
                {
                    regionVisit = dt.DataRows.First().Get<int>("ga:visits");
                }
                sumRegionVisitCount += regionVisit;
                regionVisits[region.ToString()] = regionVisit;
            }
			// "ROW" is the share of total visits outside every listed region, computed in the same
			// way as "ROS".
			regionVisits["ROW"] = grandTotalVisitCount - sumRegionVisitCount;
            lock (file.DownloadLock)
            {
                file.SelectionRegionVisits = regionVisits;
            }

			// Pages
			Dictionary<string, int> pageVisits = new Dictionary<string, int>();

			int sumPageVisitCount = 0;
            // Each page or category gets its own include filter. The dictionary key is the
            // QueryPath's ToString text.
            foreach (QueryPath qp in file.PagesAndCategories)
            {
                var qb2 = new QueryBuilder(qb.ToString());
                qb2.SetPageFilters(CategoryFilter.Safe, FilterType.Include, new[] { qp });

                var dt = DownloadDataTable(qb2, "Selection - {0}".Fmt(qp.Path), null);

                int pageVisit = 0;

                if (dt.DataRows.FirstOrDefault() != null)
                {
                    pageVisit = dt.DataRows.First().Get<int>("ga:visits");
                }

                sumPageVisitCount += pageVisit;
                pageVisits[qp.ToString()] = pageVisit;
            }
			// "ROP" is what remains after the page visits are taken from the total. A page that
			// also falls inside a listed category is counted twice, which can push the value below
			// zero.
			pageVisits["ROP"] = grandTotalVisitCount - sumPageVisitCount;
            lock (file.DownloadLock)
            {
                file.SelectionPageVisits = pageVisits;
            }

			// Bouncers
			int bouncerCount = 0;
			{
				var qb2 = new QueryBuilder(qb.ToString());
				qb2.SetBouncers(FilterType.Include);

				var dt = DownloadDataTable(qb2, "Selection - Bouncers", null);

				if (dt.DataRows.FirstOrDefault() != null)
				{
					bouncerCount = dt.DataRows.First().Get<int>("ga:visits");
				}
                lock (file.DownloadLock)
                {
                    file.SelectionBouncerVisits = bouncerCount;
                }
            }

			// 10-Plusers
			int tenPluserCount = 0;
			{
				var qb2 = new QueryBuilder(qb.ToString());
				qb2.SetTenPlusers(FilterType.Include);

				var dt = DownloadDataTable(qb2, "Selection - TenPlusers", null);

				if (dt.DataRows.FirstOrDefault() != null)
				{
					tenPluserCount = dt.DataRows.First().Get<int>("ga:visits");
				}
                lock (file.DownloadLock)
                {
                    file.SelectionTenPluserVisits = tenPluserCount;
                }
            }


			// Writing the hash captured at the start marks these statistics as current for that
			// selection.
			file.StoredSelectionHash = csh;
		}
		public ReportTable AllPages { get; set; }
		public ReportTable TopPages { get; set; }
        public ReportTable ExitPages { get; set; }
        public ReportTable LandingPages { get; set; }
		public ReportTable AllFolders { get; set; }
        public List<UIPageCategory> PageCategories { get; set; }
		/// <summary>
		/// Downloads folder-depth page counts and the top, landing and exit page lists enabled by
		/// the flags, then turns the folders into PageCategories with visit shares. It returns
		/// false, with the exception recorded, if any download throws. Tables set before the
		/// failure keep their new values.
		/// </summary>
		public bool TryDownloadPageData(OverTime ot, WebAnalyticsFile file, bool forGreatSelect)
		{
            ExecContext.LastException = null;
			// The list is replaced at the start, so a failed run leaves it empty or only partly
			// filled.
			PageCategories = new List<UIPageCategory>();
            if (!FirstEntryDate.HasValue && ot == OverTime.All)
			{
				TryDownloadFirstEntry(file);
			}

            try
            {
                var maxEntries = MaxEntries;
                if (forGreatSelect)
                    maxEntries = 100;

                if (DownloadCategories || forGreatSelect)
                {

                    var opener = this;
                    int maxDepth = MaxDepth;
                    // %3E is the percent-encoded '>', so the filter keeps pages with more
                    // pageviews than MinViewCount.
                    string s = string.Format("dimensions=ga:pagePath&metrics=ga:pageviews&filters=ga:pageviews%3E{0}", MinViewCount);

                    QueryBuilder qb = file.GetRawQuery(s);
                    
                    SetGreatSelectDates(ot, qb, file);

                    qb.SetMaxNumberOfObservations("ga:pageviews", maxEntries);

                    // Depth 0 matches only the root path "/". CategoryExpression, when set, is
                    // added as a further regex filter.
                    qb.SetPageCategoryRegexFilter("^/$");
                    if (!CategoryExpression.IsNull())
                    {
                        qb.AddPageCategoryRegexFilter(CategoryExpression);
                    }

                    var dt = opener.DownloadDataTable(qb.ToString(), "Depth 0", null);

                    ExecContext.SetStatus("Downloading categories at depth 1".Ellipses());

                    AllFolders = new ReportTable("Depth All");
                    AllFolders.AddDataColumn<string>("ga:pagePath");
                    AllFolders.AddDataColumn<int>("ga:pageviews");

                    AllFolders.Append(dt);

                    string folder = "/[^/\\?]*";
                    for (int n = 1; n <= maxDepth; n++)
                    {
                        string pc = "";
                        for (int n2 = 0; n2 <= n; n2++)
                        {
                            pc += folder;
                        }

                        string pc2 = "^" + pc + "$";

                        // The same builder is reused for every depth. The regex filter is set
                        // again each time, and CategoryExpression is added after it again.
                        qb.SetPageCategoryRegexFilter(pc2);
                        if (!CategoryExpression.IsNull())
                        {
                            qb.AddPageCategoryRegexFilter(CategoryExpression);
                        }
                        ExecContext.SetStatus("Downloading categories at depth {0}".Fmt(n).Ellipses());
                        var dt2 = opener.DownloadDataTable(qb.ToString(), "Depth {0}".Fmt(n), null);
                        // Rows from every depth are gathered into AllFolders, which the category
                        // step below sums over.
                        AllFolders.Append(dt2);
                    }
                }
                ExecContext.SetStatus("");
                // Top pages are fetched in great-select mode even when DownloadTopPages is off.
                if (DownloadTopPages || forGreatSelect)
                {
                    ExecContext.SetStatus("Downloading top pages".Ellipses());
                    string s2 = string.Format("dimensions=ga:pagePath,ga:pageTitle&metrics=ga:pageviews&filters=ga:pageviews%3E{0}", MinViewCount);
                    QueryBuilder qb2 = file.GetRawQuery(s2);
                    SetGreatSelectDates(ot, qb2, file);

                    qb2.SetMaxNumberOfObservations("ga:pageviews", maxEntries);

                    TopPages = DownloadDataTable(qb2.ToString(), "Top Pages", null);
                    TopPages.Sort("ga:pageviews DESC");
                    TopPages.Dump();
                }
                if (DownloadLandingPages)
                {
                    ExecContext.SetStatus("Downloading landing pages".Ellipses());

                    string s2 = string.Format("dimensions=ga:landingPagePath,ga:pageTitle&metrics=ga:pageviews&filters=ga:pageviews%3E{0}", MinViewCount);
                    QueryBuilder qb2 = file.GetRawQuery(s2);
                    SetGreatSelectDates(ot, qb2, file);
                    qb2.SetMaxNumberOfObservations("ga:pageviews", maxEntries);

                    LandingPages = DownloadDataTable(qb2.ToString(), "Top Landing Pages", null);
                    LandingPages.Sort("ga:pageviews DESC");
                    LandingPages.Dump();
                }
                if (DownloadExitPages)
                {
                    ExecContext.SetStatus("Downloading exit pages".Ellipses());

                    string s2 = string.Format("dimensions=ga:exitPagePath,ga:pageTitle&metrics=ga:pageviews&filters=ga:pageviews%3E{0}", MinViewCount);
                    QueryBuilder qb2 = file.GetRawQuery(s2);
                    SetGreatSelectDates(ot, qb2, file);

                    qb2.SetMaxNumberOfObservations("ga:pageviews", maxEntries);

                    ExitPages = DownloadDataTable(qb2.ToString(), "Top Exit Pages", null);
                    ExitPages.Sort("ga:pageviews DESC");
                    ExitPages.Dump();
                }
                // AllFolders always exists here, because the download block above runs whenever
                // DownloadCategories is set.
                if (DownloadCategories)
                {
                    ExecContext.SetStatus("Processing categories".Ellipses());

                    Dictionary<string, string> w = new Dictionary<string, string>();

                    if (AllFolders.Columns.Count > 0)
                    {
                        foreach (DataRow dr in AllFolders.DataRows)
                        {
                            string s = dr.Field<string>("ga:pagePath");
                            // Doubled slashes are collapsed and the query string is cut off, so
                            // "/a//b?x=1" is treated as "/a/b".
                            s = s.Replace("//", "/");
                            s = s.UpToCharacter('?');
                            var u = new Url(s);
                            // Walks from the page up through its parent folders, recording each as
                            // a folder path with a trailing slash. A page "/a/b" therefore yields
                            // "/a/" and "/".
                            for (IUrl uu = u; !uu.IsEmpty; uu = uu.ToFolder())
                            {
                                string v;
                                if (uu.EndsWithSlashLike)
                                    v = uu.ToString();
                                else
                                    v = uu.ToFolder().FolderPathWithTrailingSlash;
                                // The dictionary is used only as a set, so a folder reached from
                                // many pages is recorded once.
                                w[v] = v;
                            }
                        }
                    }
                    int tCategories = 0;

                    foreach (string currentCategory in w.Keys.OrderBy(p => p))
                    {
                        // Depth is the slash count minus one: "/" is 0 and "/a/b/" is 2. Folders
                        // deeper than MaxDepth are dropped.
                        int depth = currentCategory.ToCharArray().Count(p => p == '/') - 1;
                        if (depth > MaxDepth)
                        {
                            continue;
                        }
                        string s = currentCategory;
                        // A category's visits are the pageviews of every downloaded row whose path
                        // starts with it. A page therefore counts toward each of its ancestors,
                        // and toward the root too.
                        int q = AllFolders.DataRows.Where(p => p.Field<string>("ga:pagePath").StartsWith(s)).Sum(p => p.Field<int>("ga:pageviews"));
                        tCategories += q;
                        UIPageCategory ui = new UIPageCategory(currentCategory, q);
                        PageCategories.Add(ui);
                    }
                    foreach (var ui in PageCategories)
                    {
                        // Shares are computed against the sum over all categories, which counts
                        // nested pages more than once. With /a/x at 100 and /b/y at 300, the
                        // categories "/", "/a/" and "/b/" get 400, 100 and 300 out of 800, which
                        // gives 50, 12 and 37 percent.
                        ui.Percent = (int)(((double)ui.Visits / (double)tCategories) * 100);
                    }
                    ExecContext.SetStatus("");
                }
            }
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }

			return true;
		}

		/// <summary>
		/// OverTime.All with a known first entry date queries from that date to today. Every other
		/// case uses the file's computed total date span.
		/// </summary>
		private void SetGreatSelectDates(OverTime ot, QueryBuilder qb, WebAnalyticsFile file)
		{
			if (FirstEntryDate.HasValue && ot == OverTime.All)
			{
				qb.StartDate = FirstEntryDate.Value;
                qb.EndDate = DateTime.Today;
			}
			else
			{
				qb.StartDate = file.ComputedTotalDateSpan.Start;
				qb.EndDate = file.ComputedTotalDateSpan.End;
			}
		}

        /// <summary>
        /// Finds the first and last dates that have visits, then lifetime visits, pageviews and the
        /// unique-visit count. It updates both this object and the file. The stored basic hash is
        /// set only when every step succeeds.
        /// </summary>
        public bool TryDownloadFirstEntry(WebBaseFile file)
        {
            ExecContext.LastException = null;
            // Everything is cleared first, so a failure part-way leaves nulls rather than values
            // from an earlier file.
            file.FirstDate = null;
            file.LastDate = null;
            file.LifetimePageviews = null;
            file.LifetimeUniqueVisits = null;
            file.LifetimeVisits = null;
            FirstEntryDate = null;
            LastEntryDate = null;
            TotalVisits = null;
            TotalUniqueVisits = null;
            TotalPageviews = null;

            try
            {
                string s = "dimensions=ga:date&metrics=ga:visits&filters=ga:visits%3E{0}".Fmt(0);
                ExecContext.SetStatus("Downloading first entry date".Ellipses());
                QueryBuilder qb = file.GetRawQuery(s);
                // The search runs from 2005-01-01 to today. Dates with visits outside that window
                // are never seen.
                qb.StartDate = DateTime.Parse("2005-01-01");
                qb.EndDate = DateTime.Today;
                // One row sorted by date gives the first date. MaxResults of 1 also turns off
                // paging in DownloadDataTableInChunks.
                qb.MaxResults = 1;
                qb.SetSort(SortOrder.Ascending, "ga:date");
                var firstTable = DownloadDataTable(qb.ToString(), "Basic - First Entry", null);
                if (firstTable.DataRows.FirstOrDefault() != null)
                    FirstEntryDate = firstTable.DataRows.FirstOrDefault()["ga:date"].GetDateTimeValue();
                if (FirstEntryDate.HasValue)
                    file.FirstDate = FirstEntryDate.Value;

                // The same builder, sorted the other way, returns the latest date with visits.
                qb.SetSort(SortOrder.Descending, "ga:date");
                var lastTable = DownloadDataTable(qb.ToString(), "Basic - Last Entry", null);
                if (lastTable.DataRows.FirstOrDefault() != null)
                    LastEntryDate = lastTable.DataRows.FirstOrDefault()["ga:date"].GetDateTimeValue();
                if (LastEntryDate.HasValue)
                    file.LastDate = LastEntryDate.Value;
            }
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }

            // A profile with no visits has no first date, so the totals stay null, yet the basic
            // hash is still stored below.
            if (FirstEntryDate.HasValue)
            {
                try
                {
                    string s = "dimensions=&metrics=ga:visits,ga:pageviews";
                    QueryBuilder qb = file.GetRawQuery(s);
                    qb.StartDate = FirstEntryDate.Value;
                    qb.EndDate = DateTime.Today;
                    s = qb.ToString();
                    ExecContext.SetStatus("Downloading basic stats".Ellipses());
                    var dt = DownloadDataTable(s, "Basic Stats", null);
                    if (dt.DataRows.FirstOrDefault() != null)
                    {
                        TotalVisits = dt.DataRows.FirstOrDefault().Get<int>("ga:visits");
                        TotalPageviews = dt.DataRows.FirstOrDefault().Get<int>("ga:pageviews");
                    }
                }
                catch (Exception x)
                {
                    ExecContext.LastException = x;
                    return false;
                }

                try
                {
                    QueryBuilder qb = file.GetRawQuery("");
                    qb.StartDate = FirstEntryDate.Value;
                    qb.EndDate = DateTime.Today;
                    qb.SetSingleDimension(null);
                    qb.SetMetrics("ga:visits");
                    // TotalUniqueVisits counts visits whose count-of-visits value is not 1, over
                    // the same dates.
                    qb.SetCountOfVisitsFilter(Op.NotEquals, 1);
                    ExecContext.SetStatus("Downloading basic unique stats".Ellipses());
                    var dt = DownloadDataTable(qb.ToString(), "Basic Unique Stats", null);
                    if (dt.DataRows.FirstOrDefault() != null)
                    {
                        TotalUniqueVisits = dt.DataRows.FirstOrDefault().Get<int>("ga:visits");
                    }
                }
                catch (Exception x)
                {
                    ExecContext.LastException = x;
                    return false;
                }
            }

            // The stored hash records which settings these lifetime values belong to, and
            // TryDownloadSelectionStats compares it before refreshing.
            file.StoredBasicHash = file.CurrentBasicHash;
            file.LifetimeVisits = TotalVisits;
            file.LifetimeUniqueVisits = TotalUniqueVisits;
            file.LifetimePageviews = TotalPageviews;
            return true;
        }

		/// <summary>
		/// Row cap passed to the medium and page queries. It stays 0 unless it is set, and
		/// great-select mode replaces it with 100.
		/// </summary>
		public int MaxEntries
		{
			get;
			set;
		}
		public int MinVisits
		{
			get
			{
				return _mMinVisits;
			}
			set
			{
				_mMinVisits = value;
			}
		}
		public int MinViewCount
		{
			get
			{
				return _mMinViewCount;
			}
			set
			{
				_mMinViewCount = value;
			}
		}
        public int MaxDepth
        {
            get
            {
                return _mMaxDepth;
            }
            set
            {
                _mMaxDepth = value;
            }
        }
		/// <summary>
		/// Extra regex added to every folder-depth query in TryDownloadPageData when it is not
		/// IsNull.
		/// </summary>
		public string CategoryExpression { get; set; }
		/// <summary>
		/// Yields media rows whose share is strictly greater than p, so with p = 5 a medium at 5
		/// percent is left out. In GalsarixSelect mode it instead yields the organic, referral and
		/// (none) rows, whatever their share.
		/// </summary>
		public IEnumerable<DataRow> GetMediaOfInterest(int p)
		{
            if (Media == null)
                yield break;

			foreach (DataRow dr in Media.DataRows)
			{
                if (GalsarixSelect)
                {
                    string nam = dr.Field<string>("Name");
                    if (nam == "organic")
                        yield return dr;
                    else if (nam == "referral")
                        yield return dr;
                    else if (nam == "(none)")
                        yield return dr;
                }
                else
                {

                    if (dr.Field<int>("Percent") > p)
                        yield return dr;
                }
			}
		}

        /// <summary>
        /// In GalsarixSelect mode no continent is yielded. Otherwise a continent is yielded when
        /// its share exceeds p.
        /// </summary>
        public IEnumerable<DataRow> GetContintentsOfInterest(int p)
        {
            if (Continents != null && !GalsarixSelect)
            {
                foreach (DataRow dr in Continents.DataRows)
                {
                    if (dr.Field<int>("Percent") > p)
                        yield return dr;
                }
            }
        }

        /// <summary>
        /// In GalsarixSelect mode only the first row is yielded. That row has the most visits
        /// because GetRegions sorts by visits, largest first.
        /// </summary>
        public IEnumerable<DataRow> GetCountriesOfInterest(int p)
        {
            if (Countries != null)
            {
                if (GalsarixSelect)
                {
                    if (Countries.DataRows.FirstOrDefault() != null)
                        yield return Countries.DataRows.FirstOrDefault();
                }
                else
                {


                    foreach (DataRow dr in Countries.DataRows)
                    {
                        if (dr.Field<int>("Percent") > p)
                            yield return dr;
                    }
                }
            }
        }
        /// <summary>
        /// Same rule as GetCountriesOfInterest, applied to the Regions table.
        /// </summary>
        public IEnumerable<DataRow> GetRegionsOfInterest(int p)
        {
            if (Regions != null)
            {
                if (GalsarixSelect)
                {
                    if (Regions.DataRows.FirstOrDefault() != null)
                        yield return Regions.DataRows.FirstOrDefault();
                }
                else
                {


                    foreach (DataRow dr in Regions.DataRows)
                    {
                        if (dr.Field<int>("Percent") > p)
                            yield return dr;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as GetCountriesOfInterest, applied to the Cities table.
        /// </summary>
        public IEnumerable<DataRow> GetCitiesOfInterest(int p)
        {
            if (Cities != null)
            {
                if (GalsarixSelect)
                {
                    if (Cities.DataRows.FirstOrDefault() != null)
                        yield return Cities.DataRows.FirstOrDefault();
                }
                else
                {


                    foreach (DataRow dr in Cities.DataRows)
                    {
                        if (dr.Field<int>("Percent") > p)
                            yield return dr;
                    }
                }
            }
        }

        /// <summary>
        /// The root category "/" is skipped, since its share covers every page. In GalsarixSelect
        /// mode nothing is yielded.
        /// </summary>
        public IEnumerable<UIPageOrCategory> GetCategoriesOfInterest(int pct)
        {
            if (PageCategories != null)
            {
                if (GalsarixSelect)
                {

                }
                else
                {
                    foreach (var pc in PageCategories.Where(p => p.Path != "/"))
                    {
                        if (pc.Percent > pct)
                        {
                            var x = new UIPageOrCategory(pc);
                            yield return x;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each top-page row is wrapped in a UIPage, which supplies the Percent that is compared.
        /// In GalsarixSelect mode nothing is yielded.
        /// </summary>
        public IEnumerable<UIPageOrCategory> GetPagesOfInterest(int pc)
        {
            if (TopPages != null)
            {
                if (GalsarixSelect)
                {

                }
                else
                {
                    foreach (var r in TopPages.DataRows)
                    {
                        UIPage p = new UIPage(r);
                        if (p.Percent > pc)
                        {
                            var wx = new UIPageOrCategory(p);
                            yield return wx;
                        }
                    }
                }
            }
        }

        public ReportTable DownloadDataTable(string rawquery)
        {
            return DownloadDataTable(rawquery, null, null);
		}
        /// <summary>
        /// Builds the per-id cache folder under the user's application data "Tables" folder. The
        /// name combines the version prefix with the id passed through ToFileName.
        /// </summary>
        public IUrl GetCacheFolder(string id)
        {
            var fi = Url.UserApplicationDataPath.AddFolder("Tables").AddFolder(_smCacheVersion + "_" + id.ToFileName());
            return fi;
        }
        public IEnumerable<TableCacheFile> EnumerateCachedTables()
        {
            return EnumerateCachedTables(this.CacheId);
        }
        /// <summary>
        /// Yields a loaded description for each non-empty description file in the cache folder. A
        /// null id yields nothing.
        /// </summary>
        public IEnumerable<TableCacheFile> EnumerateCachedTables(string id)
        {
            if (id == null)
                yield break;

            var ufolder = this.GetCacheFolder(id);
            foreach (var ufile in FileSystem.Default.EnumerateFiles
                (ufolder, TableCacheFile.Extension.ToPatternList()))
            {
                // This is the same lock SaveCache and GetCache take. Because the yield happens
                // inside it, the lock stays held while the caller handles each yielded file.
                lock (typeof(TableCacheFile))
				{
					// Zero-byte description files are skipped instead of loaded.
					if (ufile.GetByteSize() > 0)
					{
                        var file = new TableCacheFile();
                        file.Load(ufile);
                        yield return file;
					}
				}
			}
		}

		/// <summary>
		/// Both overloads go through the chunked path, so every table is looked up in the cache
		/// before any request is sent.
		/// </summary>
		public ReportTable DownloadDataTable(QueryBuilder qb, string name, string longname)
		{
            return DownloadDataTableInChunks(qb.ToString(), name, longname);
		}
        public ReportTable DownloadDataTable(string rawquery, string name, string longname)
		{
            return DownloadDataTableInChunks(rawquery, name, longname);
		}

        /// <summary>
        /// Derives a cache key from a query and returns it, together with the data-file and
        /// description-file locations in the current CacheId folder. Queries that differ only in
        /// the parts stripped below share a key.
        /// </summary>
        public string GetCacheFiles(string rawquery, out IUrl file, out IUrl cachefile)
        {
            var qb = new QueryBuilder(rawquery);

            // Profile ids are dropped from the key unless the query targets SplitFeed. The cache
            // folder is chosen by CacheId instead.
            if (qb.Id != SplitFeed)
                qb.Ids = null;

            // A page size of 10000 and a start index of 1 are removed, so
            // "max-results=10000&start-index=1" and a query without them produce the same key.
            if (qb.MaxResults != null)
                if (qb.MaxResults == 10000)
                    qb.MaxResults = null;

            if (qb.StartIndex != null)
                if (qb.StartIndex == 1)
                    qb.StartIndex = null;


            // The key is the normalized query's string hash code written in hexadecimal.
            string cacheName = qb.ToString().GetHashCode().ToString("X");
            file = GetCacheFolder(this.CacheId).AddFile(cacheName, TableCacheFile.DataExtension);
            cachefile = GetCacheFolder(this.CacheId).AddFile(cacheName, TableCacheFile.Extension);

            return cacheName;
        }

        /// <summary>
        /// Writes a table's data file and its description file, registers both with WriteArchive
        /// when one is set, and bumps ChangeCount. The key comes from the table's SourceQuery, so
        /// that must be set before calling.
        /// </summary>
        public void SaveCache(ReportTable table)
		{
			lock (typeof(TableCacheFile))
            {
                IUrl file, cachefile;

                var cacheName = GetCacheFiles(table.SourceQuery, out file, out cachefile);

                // The data file is written before its description. GetCache treats the data file
                // alone as a hit and reads the description only if it exists.
                table.SaveData(file);
				var tfi = new TableCacheFile();
				tfi.Query = table.SourceQuery;
				tfi.TableName = table.TableName;
				tfi.LongTableName = table.LongTableName;
				tfi.RowCount = table.Rows.Count;
				tfi.DownloadTime = table.DownloadTime;
                tfi.IsCombined = table.IsCombined;
				tfi.Save(cachefile);
				if (WriteArchive != null)
                {
                    WriteArchive.AddCacheFile(file);
                    WriteArchive.AddCacheFile(cachefile);
                    WriteArchive.AddCacheFileDescription(file, CurrentSection, table.LongTableName);
                }

				ChangeCount++;
			}
		}

		/// <summary>
		/// Reads a table from ReadArchive using the same key as the disk cache. It returns null
		/// only when there is no archive. A table missing from the archive comes back empty, with a
		/// warning logged.
		/// </summary>
		public ReportTable GetArchive(string rawquery, string name, string longname)
		{
            if (ReadArchive == null)
                return null;

            {
                IUrl file, cachefile;

                var cacheName = GetCacheFiles(rawquery, out file, out cachefile);

                var newFile = ReadArchive.GetCacheFile(file);

                ReportTable table = new ReportTable(name);
                if (newFile != null)
                    table.LoadData(newFile);
                table.SourceQuery = rawquery;
                table.TableName = name;
                table.LongTableName = longname;

                if (newFile == null)
                {
                    ExecContext.LogWarningLine("Note: The table {0} is not in the archive!".Fmt(longname.Quote()));
                }
                else if (name != null)
                    ExecContext.LogTraceLine("Loading archived table {0}".Fmt(longname.Quote()).Ellipses());
                else
                    ExecContext.LogTraceLine("Loading archived table for query {0}".Fmt(rawquery.Quote()).Ellipses());

                return table;
            }
        }
        /// <summary>
        /// Returns the cached table for a query, restoring its names and IsCombined flag and
        /// copying its files into WriteArchive. When caching is off or no data file exists, it
        /// falls back to GetArchive, which returns null without a read archive.
        /// </summary>
        public ReportTable GetCache(string rawquery, string name, string longname)
		{
            // The long name defaults to the short one, and it is used in log lines and archive
            // descriptions.
            if (longname == null)
                longname = name;
            if (!EnableCache)
                return GetArchive(rawquery, name, longname);

            lock (typeof(TableCacheFile))
			{
                IUrl file, cachefile;

                var cacheName = GetCacheFiles(rawquery, out file, out cachefile);

                if (file.DoesFileExist())
                {
					ReportTable table = new ReportTable(name);
					table.LoadData(file);
					table.SourceQuery = rawquery;
					table.TableName = name;
					table.LongTableName = longname;
                    if (name != null)
                        ExecContext.LogTraceLine("Loading cached table {0}".Fmt(longname.Quote()).Ellipses());
                    else
                        ExecContext.LogTraceLine("Loading cached table for query {0}".Fmt(rawquery.Quote()).Ellipses());
					if (cachefile.DoesFileExist())
					{
						TableCacheFile tcf = new TableCacheFile();
						tcf.Load(cachefile);
                        table.IsCombined = tcf.IsCombined;
					}
                    if (WriteArchive != null)
                    {
                        WriteArchive.AddCacheFile(file);
                        WriteArchive.AddCacheFile(cachefile);
                        WriteArchive.AddCacheFileDescription(file, CurrentSection, longname);
                    }

                    return table;
				}
			}
            return GetArchive(rawquery, name, longname);
		}
		/// <summary>
		/// Sends a single data-feed request and parses the reply into a table. If cache is true and
		/// caching is enabled, it first consults the cache and saves the result afterwards. In
		/// archive mode it never touches the network. Timeouts, I/O errors and 401 replies are
		/// retried. Other failures throw a DownloadException, or a TooLongFilterException when the
		/// filters are long.
		/// </summary>
		public ReportTable DownloadDataTable1(string rawquery, string name, string longname, bool cache)
		{
            if (Disabled)
                return null;

            QueryBuilder qb = new QueryBuilder(rawquery);
            // Ids in web-property form are swapped for the matching profile's table id. This needs
            // DownloadAccountData to have filled UserEntries first; with no match the id is sent
            // unchanged.
            if (qb.Id.StartsWith("UA-"))
            {
                var pe = Account.UserEntries.FirstOrDefault(p => p.WebPropertyId == qb.Id);
                if (pe != null)
                {
                    qb.Id = pe.TableId;
                    rawquery = qb.ToString();
                }
            }

            if (longname == null)
                longname = name;
			if (EnableCache)
            {
                if (cache)
                {
                    ReportTable table = GetCache(rawquery, name, longname);
                    if (table != null)
                        return table;
                }
			}

            // With a read archive, anything not found above comes back as an empty table.
            // DownloadDataTableInChunks then sees a short page and stops.
            if (ReadArchive != null)
                return new ReportTable(name) { SourceQuery = rawquery, LongTableName = longname };

            DateTime firstTime = DateTime.Now;
            // http://code.google.com/intl/en/apis/analytics/docs/gdata/gdataReferenceDataFeed.html
			string url = GoogleAnalyticsAddresses.GoogleServer + "/analytics/feeds/data";
			string querytext = url + "?" + rawquery;

			HttpWebResponse response = null;
			{
                // The first page logs the table name. Later pages log their row range instead.
                if (qb.StartIndex <= 1 || qb.StartIndex == null)
                {
                    if (name != null)
                        ExecContext.LogStandardLine("Downloading table {0} from {1}".Fmt(longname.Quote(), this.Provider).Ellipses());
                    else
                        ExecContext.LogStandardLine("Downloading data from {0}".Fmt(this.Provider).Ellipses());
                }
                else
                {
                    // With start index 10001 and page size 10000, this logs "10001 - 20000".
                    ExecContext.LogStandardLine("Downloading chunk {0} - {1}...".Fmt(qb.StartIndex, qb.StartIndex + qb.MaxResults - 1 ?? null));    
                }

                // Timeouts, I/O errors and 401 replies all draw on these 20 retries. The wait
                // starts at 1 second and grows by 5 seconds each time: 1, 6, 11, and so on. All 20
                // waits add up to 970 seconds.
                int retry = 20;
                int start = 1000;
                int increment = 5000;
                while (true)
                {
                    // Create the web request    
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(querytext);
                   
                    // Add authentication header  
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The token comes from the Account that TryLogin fills, and it is read again
                    // on every attempt so a new login takes effect on retry.
                    request.Headers.Add("Authorization: GoogleLogin auth=" + LoginToken);
                    
                    // Specify zero-length content 
                    request.ContentLength = 0;
                    // The timeout applies to each attempt separately, 200 seconds by default.
                    request.Timeout = RequestTimeout;
                    
                    // Read response
                    try
                    {
                        using (response = (HttpWebResponse)request.GetResponse())
                        {
                            if (response != null && response.StatusCode == HttpStatusCode.OK)
                            {
                                Stream receiveStream = response.GetResponseStream();
                                using (StreamReader readStream = new StreamReader(receiveStream))
                                {
                                    // DTD processing is ignored and no resolver is set, so the
                                    // reply cannot pull in external entities.
                                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                                    using (XmlReader reader = XmlReader.Create(readStream, settings))
                                    {
                                        var doc = XDocument.Load
                                        (
                                            reader
                                            , LoadOptions.None);

                                        // The raw document is kept in LastDataDocument, and the
                                        // parsed table in LastDataTable through ParseDataDocument.
                                        LastDataDocument = doc;

                                        ReportTable table = ParseDataDocument(doc);
                                        table.SourceQuery = rawquery;
                                        table.TableName = name;
                                        table.LongTableName = longname;
                                        table.DownloadTime = DateTime.Now - firstTime;
                                        if (EnableCache)
                                        {
                                            if (cache)
                                            {
                                                SaveCache(table);
                                            }
                                        }
                                        return table;
                                    }
                                }
                            }
			            }
                    }
                    catch (ThreadAbortException)
                    {
                        // Thread aborts are rethrown as they are, instead of being wrapped in a
                        // DownloadException like the other failures.
                        throw;
                    }
                    catch (WebException ex)
                    {
                        if (ex.Status == WebExceptionStatus.Timeout && retry > 0)
                        {
                            ExecContext.LogWarningLine("Note: HTTP request timed out, retrying after {0} seconds...".Fmt(start / 1000).Ellipses());
                            retry--;
                            Thread.Sleep(start);
                            start = start + increment;
                            continue;
                        }
                        else if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // A 401 reply triggers a new login with the stored user name and
                            // password, then a retry. A failed login, or running out of retries,
                            // throws.
                            if (retry > 0)
                            {
                                ExecContext.LogWarningLine("Note: HTTP request unauthorized, retrying after re-login...");
                                retry--;
                                Thread.Sleep(start);
                                start = start + increment;

                                if (TryLogin(this.Account.UserName, _mLastPassword))
                                {
                                    continue;
                                }
                            }
                            throw new DownloadException(name, rawquery, ex);
                        }
                        else if (ex.Status != WebExceptionStatus.Timeout && qb.FiltersSource != null && qb.FiltersSource.UnescapeUriSegment().Length > 128)
                        {
                            // A failure other than a timeout on a query whose unescaped filter
                            // text exceeds 128 characters is reported as TooLongFilterException,
                            // so callers can tell it apart from other download errors.
                            throw new TooLongFilterException(name, rawquery, ex);
                        }
                        else
                            throw new DownloadException(name, rawquery, ex);
                    }
                    catch (IOException exx)
                    {
                        // I/O errors while reading the reply are retried with the same back-off as
                        // timeouts.
                        if (retry > 0)
                        {
                            ExecContext.LogWarningLine("Note: HTTP request had some issues {0}, retrying after {1} seconds...".Fmt(exx.Message.Paren(), start / 1000).Ellipses());
                            retry--;
                            Thread.Sleep(start);
                            start = start + increment;
                            continue;
                        }
                        else
                            throw new DownloadException(name, rawquery, exx);
                    }
                    catch (Exception exxx)
                    {
                        // Anything else, including the NotSupportedException from ParseType, is
                        // wrapped together with the table name and query.
                        throw new DownloadException(name, rawquery, exxx);
                    }
                }
            }
        }
        /// <summary>
        /// Per-request timeout in milliseconds, used for data, account and login requests.
        /// </summary>
        int _mRequestTimeout = 200000;
        public int RequestTimeout
        {
            get { return _mRequestTimeout; }
            set { _mRequestTimeout = value; }
        }
        /// <summary>
        /// The instance is created once here. The setter copies the value into it with Read and
        /// does not replace it.
        /// </summary>
        Account _mAccount = new Account();
        public Account Account
        {
            get
            {
                return _mAccount;
            }
            set
            {
                _mAccount.Read(value);
            }
        }
        public string LoginToken
        {
            get
            {
                if (this.Account == null)
                    return null;
                return this.Account.LoginToken;
            }
            set
            {
                if (this.Account == null)
                    return;
                this.Account.LoginToken = value;
            }
        }
        public string UserName
        {
            get
            {
                if (this.Account == null)
                    return null;
                return this.Account.UserName;
            }
            set
            {
                this.Account.UserName = value;
            }
        }
        /// <summary>
        /// UserEntries is returned live, so it is the same collection that ParseAccountData clears
        /// and refills.
        /// </summary>
        public ObservableCollection<AccountEntry> UserEntries 
        {
            get
            {
                if (this.Account == null)
                    return new ObservableCollection<AccountEntry>();
                return this.Account.UserEntries;
            }
        }
        /// <summary>
        /// Wraps DownloadAccountData, recording any exception in ExecContext.LastException and
        /// returning false.
        /// </summary>
        public bool TryDownloadAccountData()
        {
            try
            {
                DownloadAccountData();
            }
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fetches the default accounts feed with the current token, stores the document on the
        /// Account and parses it into UserEntries. Non-OK replies leave the previous data. Errors
        /// raised by GetResponse propagate to the caller.
        /// </summary>
        public void DownloadAccountData()
        {
            string url = GoogleAnalyticsAddresses.GoogleServer + "/analytics/feeds/accounts/";

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "default");
            request.Method = "GET";
            request.ContentLength = 0;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Headers.Add("Authorization: GoogleLogin auth=" + LoginToken);
            request.Timeout = RequestTimeout;
            HttpWebResponse response = null;
            using (response = (HttpWebResponse)request.GetResponse())
            {
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    this.Account.UserData = XDocument.Load(XmlReader.Create(new StreamReader
                    (response.GetResponseStream()
                    ), settings));
                    // Parsing runs on the dispatcher's thread, either directly or through a
                    // blocking Invoke at Send priority, so the ObservableCollection changes there.
                    if (ExecContext.Dispatcher.CheckAccess())
                        ParseAccountData();
                    else
                        ExecContext.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(ParseAccountData));
                }
            }
        }
        /// <summary>
        /// Rebuilds UserEntries from the stored accounts document, one AccountEntry per Atom entry.
        /// It reads the title, link, updated time and table id, plus the four named property
        /// values.
        /// </summary>
        void ParseAccountData()
        {
            // Clearing first means each call replaces the list and never appends duplicates.
            this.Account.UserEntries.Clear();

            XNamespace gaNamespace = "http://schemas.google.com/analytics/2009";
            XNamespace atomNamespace = "http://www.w3.org/2005/Atom";

            string webPropertyIdKey = "ga:webPropertyId";
            string profileIdKey = "ga:profileId";
            string accountNameKey = "ga:accountName";
            string accountIdKey = "ga:accountId";
            string nameAttribute = "name";
            string valueAttribute = "value";

            XName titleName = atomNamespace + "title";
            XName linkName = atomNamespace + "link";
            XName updatedName = atomNamespace + "updated";
            XName entryName = atomNamespace + "entry";
            XName propertyName = gaNamespace + "property";
            XName tableIdName = gaNamespace + "tableId";

            foreach (XElement entry in this.Account.UserData.Root.Elements(entryName))
            {
                var accountEntry = new AccountEntry();
                // Each entry is added to the collection before its fields are filled in.
                this.Account.UserEntries.Add(accountEntry);
                accountEntry.Title = entry.Element(titleName).Value;
                accountEntry.AccountLink = entry.Element(linkName).Value;
                accountEntry.LastUpdated = entry.Element(updatedName).Value;
                accountEntry.TableId = entry.Element(tableIdName).Value;

                foreach (XElement property in entry.Elements(propertyName))
                {
                    if (property.Attribute(nameAttribute).Value == profileIdKey)
                        accountEntry.ProfileId = "ga:" + property.Attribute(valueAttribute).Value;
                    if (property.Attribute(nameAttribute).Value == webPropertyIdKey)
                        accountEntry.WebPropertyId = property.Attribute(valueAttribute).Value;
                    if (property.Attribute(nameAttribute).Value == accountIdKey)
                        accountEntry.AccountId = property.Attribute(valueAttribute).Value;
                    if (property.Attribute(nameAttribute).Value == accountNameKey)
                        accountEntry.AccountName = property.Attribute(valueAttribute).Value;
                }
            }
        }
		/// <summary>
		/// Posts the e-mail and password to the ClientLogin endpoint and stores the returned Auth
		/// token on the Account. It returns true only when the reply is OK and holds a token that
		/// is not empty.
		/// </summary>
		public bool TryLogin(string email, string password)
		{
            this.Account.UserName = email;

            // The password is kept before the request, so DownloadDataTable1 can log in again
            // later even if this attempt fails.
            _mLastPassword = password;

            string url = GoogleAnalyticsAddresses.GoogleServer + "/accounts/ClientLogin";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = RequestTimeout;
            
            string service = "analytics";
            string source = "report-studio.example";
            // The e-mail and password are escaped as form data. A null value is sent as an empty
            // string.
            string content = "accountType=GOOGLE&Email=" + Uri.EscapeDataString(email ?? "") + "&Passwd=" + Uri.EscapeDataString(password ?? "") +
                "&service=" + service + "&source=" + source;

            // The content length is the UTF-8 byte count, which matches the bytes written below.
            request.ContentLength = Encoding.UTF8.GetByteCount(content);

            try
            {
                using (Stream postStream = request.GetRequestStream())
                {
                    postStream.Write(Encoding.UTF8.GetBytes(content), 0, Encoding.UTF8.GetByteCount(content));
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader r = new StreamReader(response.GetResponseStream());
                        string x = r.ReadToEnd();
                        var dmm = x.Split('\n');
                        // The reply is split into lines, and the token is the text after the last
                        // '=' on the "Auth=" line. With no such line, First throws, and the catch
                        // below turns that into false.
                        string csf = dmm.First(id => id.StartsWith("Auth="));
                        string loginTokenLocal = csf.Substring(csf.LastIndexOf('=') + 1);

                        // The token is stored before it is checked, so an empty token also
                        // replaces the previous one.
                        this.Account.LoginToken = loginTokenLocal;
                        
                        if (loginTokenLocal.IsNull())
                            return false;

                        return true;
                    }
                }
            }
            
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }
            // A reply that does not throw but is not OK ends here as a failed login.
            return false;
		}
		public XDocument LastDataDocument
		{
			get;
            private set;
		}
        public ReportTable LastDataTable
        {
            get;
            private set;
        }
		public ReportTable GeoData
		{
			get;
			set;
		}
		public ReportTable Continents
		{
			get;
			set;
		}
		public ReportTable Regions
		{
			get;
			set;
		}
		public ReportTable Countries
		{
			get;
			set;
		}
		public ReportTable Cities
		{
			get;
			set;
		}
		/// <summary>
		/// Downloads all four geography levels.
		/// </summary>
		public bool TryDownloadGeoData(OverTime overtime, WebAnalyticsFile file, bool forGreatSelect)
		{
			return TryDownloadGeoData(overtime, file, forGreatSelect, true, true, true, true);
		}
        /// <summary>
        /// Sends one visits query per requested geography level and summarizes each with GetRegions
        /// into Continents, Countries, Regions or Cities. Levels not requested keep their previous
        /// tables. It returns false on the first failure, and levels already finished keep their
        /// new tables.
        /// </summary>
        public bool TryDownloadGeoData(OverTime overtime, WebAnalyticsFile file, bool forGreatSelect, bool continents, bool countries, bool regions, bool cities)
        {
            ExecContext.LastException = null;

            if (!FirstEntryDate.HasValue && overtime == OverTime.All)
            {
                TryDownloadFirstEntry(file);
            }
            var geoList = new List<string>();
            if (continents)
                geoList.Add("ga:continent");
            if (countries)
                geoList.Add("ga:country");
            if (regions)
                geoList.Add("ga:region");
            if (cities)
                geoList.Add("ga:city");

            try
            {
                var minVisits = MinVisits;
                // Great-select mode raises the threshold to 1000 visits here, whereas
                // TryDownloadMediumData lowers it to 1.
                if (forGreatSelect)
                    minVisits = 1000;

                var maxEntries = 0;
                foreach (string geo in geoList)
                {
                    var targetArea = "";
                    if (geo == "ga:continent")
                        targetArea = "continents";
                    else if (geo == "ga:country")
                        targetArea = "countries";
                    else if (geo == "ga:region")
                        targetArea = "regions";
                    else if (geo == "ga:city")
                        targetArea = "cities";

                    var qb = file.GetRawQuery("");
                    qb.SetSingleDimension(geo);
                    qb.SetMetrics("ga:visits");
                    qb.SetMinVisitsFilter(minVisits);

                    SetGreatSelectDates(overtime, qb, file);
                    qb.SetMaxNumberOfObservations("ga:visits", maxEntries);
                    ExecContext.SetStatus("Downloading {0}".Fmt(targetArea).Ellipses());

                    // The table name includes the dimension name, so each level gets its own log
                    // line and archive description.
                    var dt = DownloadDataTable(qb.ToString(), "GreatSelect - Geo - {0}".Fmt(geo), null);
                    if (geo == "ga:continent")
                        Continents = GetRegions(dt, geo);
                    else if (geo == "ga:country")
                        Countries = GetRegions(dt, geo);
                    else if (geo == "ga:region")
                        Regions = GetRegions(dt, geo);
                    else if (geo == "ga:city")
                        Cities = GetRegions(dt, geo);
                }
                return true;
            }
            catch (Exception x)
            {
                ExecContext.LastException = x;
                return false;
            }
        }
        /// <summary>
        /// Builds the same four-column summary as GetMedia, but takes the name from the given
        /// column. It sorts by visits, largest first, so the first row is the largest area.
        /// </summary>
        public ReportTable GetRegions(ReportTable dt, string what)
        {
            var dt2 = new ReportTable("Regions");
            dt2.Columns.Add("IsSelected", typeof(bool));
            dt2.Columns.Add("Name");
            dt2.Columns.Add("Visits", typeof(int));
            dt2.Columns.Add("Percent", typeof(int));

            var vals = from DataRow p in dt.DataRows
                       select p.Field<string>(what);

            vals = vals.Distinct();

            int grandTotalVisitCount = vals.Sum(x =>
                                                dt.DataRows.Where(p => p.Field<string>(what) == x)
                                                    .Sum(p => p.Field<int>("ga:visits")));

            foreach (string v in vals)
            {
                var dr2 = dt2.Rows.Add();
                dr2["Name"] = v;

                var totalVisits = dt.DataRows.Where(p => p.Field<string>(what) == v).Sum(p => p.Field<int>("ga:visits"));

                dr2["Visits"] = totalVisits;

                dr2["Percent"] = (int)(100.0f * ((float)totalVisits / (float)grandTotalVisitCount));
            }
            dt2.Sort("Visits DESC, Name");
            return dt2;
        }
        /// <summary>
        /// Bumped by every SaveCache call and every CacheId change.
        /// </summary>
        public int ChangeCount { get; set; }
        public bool EnableCache
        { get; set; }
        public int ChunkSize
        { get; set; }
        public int NumberOfObservations
        { get; set; }
        /// <summary>
        /// Names the cache folder. TryDownloadSelectionStats sets it from the file before
        /// downloading.
        /// </summary>
        string _mCacheId;
        public string CacheId
        {
            get
            {
                return _mCacheId;
            }
            set
            {
                _mCacheId = value;
                ChangeCount++;
            }
        }
        /// <summary>
        /// Profile id that keeps its ids in cache keys. Every other query is keyed without them.
        /// </summary>
        public string SplitFeed
        { get; set; }
        public Provider Provider
        { get; set; }
        /// <summary>
        /// When set, the chunked and single-request downloads return null, and
        /// TryDownloadSelectionStats skips its work.
        /// </summary>
        public bool Disabled
        { get; set; }
        /// <summary>
        /// Source of tables when no live download should happen. DownloadDataTable1 then returns
        /// empty tables for queries that are not found.
        /// </summary>
        public DataArchive ReadArchive
        { get; set; }

        /// <summary>
        /// When set, every table saved to or loaded from the cache also has its files added here,
        /// with CurrentSection attached to their description.
        /// </summary>
        public DataArchive WriteArchive
        { get; set; }
        public string CurrentSection { get; set; }
    }
}
