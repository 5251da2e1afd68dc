/*
 * Holds two UI-facing metric types. MetricUIValueCollection is a fixed lookup that pairs each
 * "ga:"-prefixed metric key with a readable label. UIMetric is a selectable item read from one XML
 * metric element and its parent category element. The collection fills itself in its constructor
 * after forwarding both flags to UIValueCollection. UIMetric raises a property-change notification
 * only when IsSelected is set, so bindings to its other properties do not refresh.
 */
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using System.Text;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// Metrics are statistical data that can be queried from a web analytics database (Google or Yahoo).
    /// </summary>
    public class MetricUIValueCollection : UIValueCollection
    {
        /// <summary>
        /// The parameterless form passes false for both addAsIs and addDefault, and
        /// UIValueCollection decides what those flags do.
        /// </summary>
        public MetricUIValueCollection() : this(false, false) { }
        public MetricUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault)
        {
            // Each Add takes the metric key first and its display text second, so swapping them
            // would show keys to users and hand labels to lookups.
            Add("ga:bounces", "bounces");
            Add("ga:entrances", "entrances");
            Add("ga:exits", "exits");
            Add("ga:newVisits", "new visits");
            Add("ga:pageviews", "page views");
            Add("ga:timeOnPage", "time on page");
            Add("ga:timeOnSite", "time on site");
            Add("ga:visitors", "visitors");
            Add("ga:visits", "visits");

            // advertising
            Add("ga:adClicks", "ad clicks");
            Add("ga:adCost", "ad cost");
            Add("ga:CPC", "CPC");
            Add("ga:CPM", "CPM");
            Add("ga:CTR", "CTR");
            Add("ga:impressions", "impressions");
            Add("ga:uniquePageviews", "unique page views");

            // items
            Add("ga:itemRevenue", "item revenue");
            Add("ga:itemQuantity", "item quantity");

            // transactions
            Add("ga:transactionRevenue", "transaction revenue");
            Add("ga:transactions", "transactions");
            Add("ga:transactionShipping", "transaction shipping");
            Add("ga:transactionTax", "trasnsaction tax");
            Add("ga:uniquePurchases", "unique purchases");

            // insite page search
            Add("ga:searchDepth", "search depth");
            Add("ga:searchDuration", "search duration");
            Add("ga:searchExits", "search exits");
            Add("ga:searchRefinements", "search refinements");
            Add("ga:searchUniques", "search uniques");
            Add("ga:searchVisits", "search visits");

            // conversion
            Add("ga:goalCompletionsAll", "goal completions all");
            Add("ga:goalStartsAll", "goal starts all");
            Add("ga:goalValueAll", "goal value all");
            Add("ga:goal1Completions", "goal 1 completions");
            Add("ga:goal1Starts", "goal 1 starts");
            Add("ga:goal1Value", "goal 1 value ");
            Add("ga:goal2Completions", "goal 2 completions");
            Add("ga:goal2Starts", "goal 2 starts");
            Add("ga:goal2Value", "goal 2 value ");
            Add("ga:goal3Completions", "goal 3 completions");
            Add("ga:goal3Starts", "goal 3 starts");
            Add("ga:goal3Value", "goal 3 value ");
            Add("ga:goal4Completions", "goal 4 completions");
            Add("ga:goal4Starts", "goal 4 starts");
            Add("ga:goal4Value", "goal 4 value ");

            // site-to-site
            Add("ga:totalEvents", "total events");
            Add("ga:uniqueEvents", "unique events");
            Add("ga:eventValue", "event value");
        }
    }

	/// <summary>
	/// parsed from google.api.metrics.xml
	/// used to control particular formatting of values
	/// </summary>
    public class UIMetric : FrameworkPropertyHolder
    {
        /// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
        public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
        /// <summary>
        /// Backing field for IsSelected, which the setter assigns before raising the change event.
        /// </summary>
        bool _mIsSelected;

        public string Name { get; set; }
        public string UIName { get; set; }
        public string CategoryID { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Reads label, key and description from el's Name, GoogleName and Description values. The
        /// category name and ID come from el.Parent, so el must sit inside a category element.
        /// </summary>
        public UIMetric(XElement el)
        {
            UIName = el.GetString("Name");
            Name = el.GetString("GoogleName");
            Description = el.GetString("Description");
            Category = el.Parent.GetString("Name");
            CategoryID = el.Parent.GetString("ID");
        }

        public override string ToString()
        {
            // Example: UIName "page views" with Name "ga:pageviews" gives "page views", a space,
            // then "ga:pageviews" passed through Paren.
            return UIName + " " + Name.Paren();
        }
    }
}
