/*
 * Compares site pages between two periods. PageDifference gathers per-path pageview and visit
 * counts for one period through Add and works out its totals by summing on each read.
 * ComputeDifference records as new the pages in this instance's accumulated set that are missing
 * from the previous one, and records the reverse as stale. TeldedorSiteId wraps an XML element and
 * prints as its Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class TeldedorSiteId : XElementPropertyHolder
    {
        public string Id { get; set; }
        public string TimeLeft { get; set; }

        public TeldedorSiteId(XElement e)
            : base(e)
        {
        }

        public override string ToString()
        {
            return Id;
        }
    }

    public class PageData
    {
        public int PageViews;
        public int Visits;
    }

    public class PageDifference
    {
        public Dictionary<string, PageData> AccumulatedPages = new Dictionary<string, PageData>();
        public Dictionary<string, PageData> PeriodPages = new Dictionary<string, PageData>();
        public Dictionary<string, PageData> NewPages = new Dictionary<string, PageData>();
        public Dictionary<string, PageData> StalePages = new Dictionary<string, PageData>();
        /// <summary>
        /// Recomputed on every read, so the total is 0 while the dictionary is empty.
        /// </summary>
        public int PeriodPageviews
        {
            get { return PeriodPages.Values.Sum((p) => p.PageViews); }
        }
        public int PeriodVisits
        {
            get { return PeriodPages.Values.Sum((p) => p.Visits); }
        }
        public int NewPageviews
        {
            get { return NewPages.Values.Sum((p) => p.PageViews); }
        }
        public int NewVisits
        {
            get { return NewPages.Values.Sum((p) => p.Visits); }
        }
        public string Time;

        /// <summary>
        /// Repeated paths add up. Example: Add("/a", 3, 1) then Add("/a", 2, 1) leaves
        /// PeriodPages["/a"] at 5 pageviews and 2 visits. AccumulatedPages is not touched.
        /// </summary>
        public void Add(string path, int pageviews, int visits)
        {
            PageData p = null;
            if (!PeriodPages.TryGetValue(path, out p)) {
                p = new PageData();
                PeriodPages[path] = p;
            }
            p.PageViews += pageviews;
            p.Visits += visits;
        }
        /// <summary>
        /// Compares only the AccumulatedPages of the two objects; PeriodPages plays no part.
        /// Entries are added but never cleared, and NewPages and StalePages share their PageData
        /// objects with the source dictionaries.
        /// </summary>
        public void ComputeDifference(PageDifference prev)
        {
            foreach (var kv in AccumulatedPages) {
                if (!prev.AccumulatedPages.ContainsKey(kv.Key))
                    NewPages[kv.Key] = kv.Value;
            }
            foreach (var kv in prev.AccumulatedPages) {
                if (!AccumulatedPages.ContainsKey(kv.Key))
                    StalePages[kv.Key] = kv.Value;
            }
        }
    }
}
