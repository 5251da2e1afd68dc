/*
 * Holds three types that connect stored analytics data to the user interface. DataArchiveFile
 * keeps a set of boolean switches as child elements of an XML root tagged DataArchive. UIPage
 * turns one row of a query result table into a path, title, pageview count and that row's share of
 * the table's total pageviews, or stands for a bare path with no counts. UIRegionCollection fills
 * an observable list from a WebAnalyticsFile in a fixed order: continents, then countries, then
 * regions, then cities.
 */
using System;
using System.Xml.Linq;
using System.Data;
using BELRIDOR.FoundationLibrary;
using System.Linq;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class DataArchiveFile : XmlFile
    {
        /// <summary>
        /// Static, so it is read from the type rather than an instance; the value carries no
        /// leading dot.
        /// </summary>
        public static string Extension
        {
            get { return "xml"; }
        }

        /// <summary>
        /// Each switch is a child element of Root named like its property. The getter reads it with
        /// GetElementBool and the setter writes it with SetElementValue, so a change goes straight
        /// into the document.
        /// </summary>
        public bool Statistics
        {
            get { return Root.GetElementBool("Statistics"); }
            set { Root.SetElementValue("Statistics", value); }
        }
        public bool ROP
        {
            get { return Root.GetElementBool("ROP"); }
            set { Root.SetElementValue("ROP", value); }
        }
        public bool ROW
        {
            get { return Root.GetElementBool("ROW"); }
            set { Root.SetElementValue("ROW", value); }
        }
        public bool ROS
        {
            get { return Root.GetElementBool("ROS"); }
            set { Root.SetElementValue("ROS", value); }
        }
        public bool AllSplits
        {
            get { return Root.GetElementBool("AllSplits"); }
            set { Root.SetElementValue("AllSplits", value); }
        }
        public bool AllGranularities
        {
            get { return Root.GetElementBool("AllGranularities"); }
            set { Root.SetElementValue("AllGranularities", value); }
        }

        public DataArchiveFile() : base()
        {
        }

        public DataArchiveFile(XDocument doc) : base(doc)
        {
        }

        /// <summary>
        /// Names the root element for this file type.
        /// </summary>
        public override string RootTag
        {
            get { return "DataArchive"; }
        }
    }

    public class UIPage : FrameworkPropertyHolder
    {
        /// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
        public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
        /// <summary>
        /// Backing field for IsSelected; assign through the property so the IsSelected change
        /// notification is raised.
        /// </summary>
        bool _mIsSelected;

        public string Path { get; set; }
        public string Title { get; set; }
        public int Percent { get; set; }
        public int Visits { get; set; }

        /// <summary>
        /// The path column is the first one present, checked in this order: ga:pagePath, then
        /// ga:landingPagePath, then ga:exitPagePath. If the table has none of them, Path stays
        /// null.
        /// </summary>
        public UIPage(DataRow row)
        {
            // path present based on previous filtering expressions -- this kind of code can break VERY easily
            if (row.Table.Columns.Contains("ga:pagePath"))
                Path = row.Field<string>("ga:pagePath");
            else if (row.Table.Columns.Contains("ga:landingPagePath"))
                Path = row.Field<string>("ga:landingPagePath");
            else if (row.Table.Columns.Contains("ga:exitPagePath"))
                Path = row.Field<string>("ga:exitPagePath");
            // Both columns are read without checking: Field throws if a column is missing, and
            // Field<int> throws on a DBNull pageview count.
            Title = row.Field<string>("ga:pageTitle");
            Visits = row.Field<int>("ga:pageviews");
            // Sums pageviews over every row of this row's table, so building one UIPage per row
            // walks the whole table once for each row.
            int pagecount = row.Table.Rows.OfType<DataRow>().Sum((p) => p.Field<int>("ga:pageviews"));
            // Guards the division; with a total of zero, Percent keeps its default of 0.
            if (pagecount > 0) {
                double p = Visits;
                // Example: 30 pageviews out of a total of 120 gives (30 / 120) * 100 = 25. The int
                // cast truncates, so 1 out of 3 gives 33, not 33.33.
                Percent = (int)((p / (double)pagecount) * 100);
            }
        }

        /// <summary>
        /// Visits and Percent are set to -1 rather than left at 0, so a page built from a path
        /// alone can be told apart from one built from a row.
        /// </summary>
        public UIPage(string path)
        {
            Path = path;
            Visits = -1;
            Percent = -1;
        }

        /// <summary>
        /// A null Title leaves a trailing ", " after the path.
        /// </summary>
        public override string ToString()
        {
            return Path + ", " + Title;
        }
    }

    public class UIRegionCollection : System.Collections.ObjectModel.ObservableCollection<UIRegion>
    {
        private WebAnalyticsFile _mFile;

        public UIRegionCollection(WebAnalyticsFile file)
        {
            _mFile = file;
            // Entries are added only here, grouped by level in this order, so a continent's entry
            // always comes before the country entries in the list.
            foreach (var a in file.Continents) {
                Add(new UIRegion(UIRegion.RegionType.Continent, a, file));

            }
            foreach (var a in file.Countries) {
                Add(new UIRegion(UIRegion.RegionType.Country, a, file));
            }
            foreach (var a in file.Regions) {
                Add(new UIRegion(UIRegion.RegionType.Region, a, file));
            }
            foreach (var a in file.Cities) {
                Add(new UIRegion(UIRegion.RegionType.City, a, file));
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
        }
    }
}
