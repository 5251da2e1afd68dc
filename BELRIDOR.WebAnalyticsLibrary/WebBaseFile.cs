/*
 * Holds the settings of an analytics report document in XML elements under Root, such as provider,
 * feed, dates, granularity and user. Most getters resolve in a fixed priority: demo providers
 * first, then the static HardCoded overrides, then the stored element or a default. When Provider
 * names a demo archive or a mapped demo sheet, AlterEgo exposes that demo's own analytics file,
 * and several getters read from it instead of Root, while their setters still write to Root.
 * GetRawQuery combines the resolved date span and Feed into a query.
 */
using System;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary {
    public class WebBaseFile : XmlFile {
        private DataArchive _mArchive;
        private ReportSheet _mSheet;

        /// <summary>
        /// Kept in memory only, not in the XML, and raised by one on every LastMessages assignment,
        /// even when the value is unchanged.
        /// </summary>
        public int LastMessagesChangeCount { get; set; }

        /// <summary>
        /// Static overrides shared by every instance in the process; where a getter reads one, a
        /// non-null value wins over the stored element.
        /// </summary>
        public static Nullable<Provider> HardCodedProvider { get; set; }
        
        public static string HardCodedUserName { get; set; }
                
        public static string HardCodedFeed { get; set; }

        public static string HardCodedWebSite { get; set; }

        public static bool HardCodedFreeOfCharge { get; set; }

        public virtual Provider DefaultProvider { get { return Provider.DemoSheet_NonProfit; } }

        /// <summary>
        /// For the DemoArchive provider the getter returns the shared demo archive and ignores any
        /// value set here.
        /// </summary>
        public DataArchive Archive {
            get {
                if (Provider == Provider.DemoArchive)
                    return DataArchive.Demo;

                return _mArchive;
            }
            set {
                _mArchive = value;
            }
        }

        public ReportSheet ReportSheet {
            // The three mapped demo-sheet providers return fixed sheets, an unmapped demo-sheet
            // provider throws, and every other provider returns the sheet that was set.
            get {
                if (Provider == Provider.DemoSheet_Debug)
                    return ReportSheet.Demo_Debug;

                if (Provider == Provider.DemoSheet_NonProfit)
                    return ReportSheet.Demo_NonProfitOrganization;

                if (Provider == Provider.DemoSheet_ECom)
                    return ReportSheet.Demo_ECom;

                if (Provider.IsDemoSheet())
                    throw new NotImplementedException("ReportSheet not available for provider {0}".Fmt(Provider));

                return _mSheet;
            }
            set {
                _mSheet = value;
            }
        }

        public WebAnalyticsFile AlterEgo {
            // Null for non-demo providers; because it reads DemoSheet, it throws for an unmapped
            // demo-sheet provider, and so does every getter that consults it.
            get {
                if (DemoArchive != null)
                    return DemoArchive.AnalyticsFile;

                if (DemoSheet != null)
                    return DemoSheet.AnalyticsFile;

                return null;
            }
        }

        public DataArchive DemoArchive {
            get {
                if (Provider == Provider.DemoArchive)
                    return DataArchive.Demo;

                return null;
            }
        }

        public ReportSheet DemoSheet {
            get {
                if (Provider == Provider.DemoSheet_Debug)
                    return ReportSheet.Demo_Debug;

                if (Provider == Provider.DemoSheet_ECom)
                    return ReportSheet.Demo_ECom;

                if (Provider == Provider.DemoSheet_NonProfit)
                    return ReportSheet.Demo_NonProfitOrganization;

                if (Provider.IsDemoSheet())
                    throw new NotImplementedException("No DemoSheet not yet available for {0}".Fmt(Provider));

                return null;
            }
        }

        public virtual Provider Provider { 
            // A set HardCodedProvider outranks the stored element; otherwise the element is parsed
            // as the enum, with DefaultProvider when it is absent. Nearly every other getter reads
            // this, so the static override affects all instances.
            get { 
                var h = HardCodedProvider;
                if ( h != null)
                    return HardCodedProvider.Value;
                return Root.GetElementEnum("Provider", DefaultProvider);
            } 
            set { Root.SetElementValue("Provider", value); }
        }

        public virtual DateRange DefaultDateRange { get { return DateRange.Last365Days; } }

        /// <summary>
        /// While AlterEgo exists, a value set here goes to Root but is not what the getter returns.
        /// </summary>
        public DateRange DateRange { get { return AlterEgo != null ? AlterEgo.DateRange : Root.GetElementEnum("DateRange", DefaultDateRange); } set { Root.SetElement<DateRange>("DateRange", value); } }

        /// <summary>
        /// A new span is built on each read from the computed start and end dates.
        /// </summary>
        public virtual DateTimeSpan ComputedDateSpan { get { return new DateTimeSpan(RawComputedStartDate, RawComputedEndDate); } }

        /// <summary>
        /// Stored as the Analytics dimension key, with "ga:month" when absent; the keys match those
        /// in TimeTypeUIValueCollection.
        /// </summary>
        public string Granularity { get { return AlterEgo != null ? AlterEgo.Granularity : Root.GetElementString("Granularity", "ga:month"); } set { Root.SetElement("Granularity", value); } }

        public GranularityType GranularityType {
            get {
                // Any stored string other than these four keys makes the read throw
                // NotSupportedException.
                switch (Granularity) {
                    case "ga:date":
                        return GranularityType.Day;
                    case "ga:month":
                        return GranularityType.Month;
                    case "ga:year":
                        return GranularityType.Year;
                    case "ga:week":
                        return GranularityType.Week;
                }
                throw new NotSupportedException();
            }
            set {
                switch (value) {
                    case GranularityType.Day:
                        Granularity = "ga:date";
                        break;
                    case GranularityType.Month:
                        Granularity = "ga:month";
                        break;
                    case GranularityType.Year:
                        Granularity = "ga:year";
                        break;
                    case GranularityType.Week:
                        Granularity = "ga:week";
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public bool EnableOnCompletedSoundEffect { get { return Root.GetElementBool("EnableOnCompletedSoundEffect", true); } set { Root.SetElement("EnableOnCompletedSoundEffect", value); } }

        public string WebSiteAddress {
            get {
                // This checks the field rather than the ReportSheet property, so a demo-sheet
                // provider with no sheet assigned falls through to the checks below.
                if (_mSheet != null)
                    return null;

                if (Provider == Provider.DemoArchive)
                    return "";

                if (Provider == Provider.DemoApp)
                    return "";

                if (Provider == Provider.Demo)
                    return "http://www.demo-site.example/demo";

                if (HardCodedWebSite != null)
                    return HardCodedWebSite;

                return Root.GetElementString("WebSiteAddress");
            }
            set { Root.SetElement("WebSiteAddress", value); }
        }

        public bool IncludeWebSiteAddress { get { return Root.GetElementBool("IncludeWebSiteAddress", true); } set { Root.SetElement("IncludeWebSiteAddress", value); } }

        public string Feed { 
            get { 
                // Uses the ReportSheet property, so a mapped demo-sheet provider yields "Demo"
                // here, and an unmapped one throws before any other check.
                if (ReportSheet != null)
                    return "Demo";

                if (Archive != null)
                    return "Archive";
                                  
                if (Provider == Provider.Demo)
                    return "UA-00000000-1";

                if (Provider == Provider.DemoApp)
                    return "UA-00000000-2";

                if (HardCodedFeed != null)
                    return HardCodedFeed;

                return Root.GetElementString("Feed"); 
            } 
            set { Root.SetElement("Feed", value); } 
        }

        public string UIWebSiteAddress {
            get {
                // Falls back to Feed whenever the address is null by IsNull; for example, with a
                // sheet assigned the address is null and the label shows "Demo".
                var s = WebSiteAddress;
                if (s.IsNull())
                    return Feed;
                return s;
            }
        }

        public string SplitFeed { get { return AlterEgo != null ? AlterEgo.SplitFeed : Root.GetElementString("SplitFeed"); } set { Root.SetElement("SplitFeed", value); } }

        public int MaxResults { get { return Root.GetElementInt("MaxResults", 10000); } set { Root.SetElement("MaxResults", value); } }

        public string UserName { 
            get {
                // Archive is tested before ReportSheet, so a file with both answers "Archive".
                if (Archive != null)
                    return "Archive";

                if (ReportSheet != null)
                    return "Demo User";

                if (Provider == Provider.Demo)
                    return "Demo User";

                if (Provider == Provider.DemoApp)
                    return "Demo User";

                if (HardCodedUserName != null)
                    return HardCodedUserName;

                return Root.GetElementString("UserName");
            }
            set { Root.SetElementValue("UserName", value); } 
        }

        /// <summary>
        /// Reads the raw element and skips every override; it shares the element with UserName, so
        /// both setters write the same value.
        /// </summary>
        public string StoredUserName { get { return Root.GetElementString("UserName"); } set { Root.SetElementValue("UserName", value); } }

        public string ComputedUserName {
            get {
                // Adds an AlterEgo check and separate demo account names on top of the UserName
                // rules, and falls back to UserName.
                if (Archive != null)
                    return "Archive";
                if (ReportSheet != null)
                    return "Demo";
                if (AlterEgo != null)
                    return "Archive";

                if (Provider == Provider.Demo)
                    return "ga-demo@demo-site.example";

                if (Provider == Provider.DemoApp)
                    return "ga-demo@demo-site.example";

                return UserName;
            }
        }

        /// <summary>
        /// FirstDate and LastDate always come from this file, while StartDate and EndDate below
        /// defer to AlterEgo when present.
        /// </summary>
        public DateTime? FirstDate { get { return Root.GetElementDateTime("FirstDate"); } set { Root.SetElement("FirstDate", value); } }

        public DateTime? LastDate { get { return Root.GetElementDateTime("LastDate"); } set { Root.SetElement("LastDate", value); } }

        public DateTime? StartDate { get { return AlterEgo != null ? AlterEgo.StartDate : Root.GetElementDateTime("StartDate"); } set { Root.SetElement("StartDate", value); } }

        public DateTime? EndDate { get { return AlterEgo != null ? AlterEgo.EndDate : Root.GetElementDateTime("EndDate"); } set { Root.SetElement("EndDate", value); } }

        /// <summary>
        /// Passes the explicit date together with the recorded first or last date to the DateRange,
        /// which chooses the concrete bound.
        /// </summary>
        public DateTime RawComputedStartDate { get { return DateRange.GetComputedStartDate(StartDate, FirstDate); } }

        public DateTime RawComputedEndDate { get { return DateRange.GetComputedEndDate(EndDate, LastDate); } }

        public string LastMessages { get { return Root.GetElementString("LastMessages"); } set { Root.SetElementValue("LastMessages", value); LastMessagesChangeCount++; } }

        /// <summary>
        /// The hex hash changes when Provider or Feed changes, and also when the day changes,
        /// because today's date is part of the hashed text; it is compared against StoredBasicHash.
        /// </summary>
        public string CurrentBasicHash { get { string hash = "" + Provider + Feed + DateTime.Today; return hash.GetHashCode().ToString("x"); } }

        public string StoredBasicHash { get { return AlterEgo != null ? AlterEgo.StoredBasicHash : Root.GetElementString("StoredBasicHash", null); } set { Root.SetElement("StoredBasicHash", value); } }

        /// <summary>
        /// The three lifetime counts are read as nullable integers, so a missing element gives null
        /// rather than zero.
        /// </summary>
        public Nullable<int> LifetimeVisits { get { return AlterEgo != null ? AlterEgo.LifetimeVisits : Root.GetElementNullableInt("LifetimeVisits"); } set { Root.SetElement<int>("LifetimeVisits", value); } }

        public Nullable<int> LifetimeUniqueVisits { get { return AlterEgo != null ? AlterEgo.LifetimeUniqueVisits : Root.GetElementNullableInt("LifetimeUniqueVisits"); } set { Root.SetElement<int>("LifetimeUniqueVisits", value); } }

        public Nullable<int> LifetimePageviews { get { return AlterEgo != null ? AlterEgo.LifetimePageviews : Root.GetElementNullableInt("LifetimePageviews"); } set { Root.SetElement<int>("LifetimePageviews", value); } }

        /// <summary>
        /// Builds a new Url on each read, pointing to a "Reports" folder under the user's company
        /// documents path.
        /// </summary>
        public static IUrl DefaultFolder { get { var r = Url.UserDocumentsCompanyPath.AddFolder("Reports"); return r; } }

        static public bool IsDeveloper(string name) {
            // When developer UI is disabled, this returns false for every name.
            if (!CustomApplication.AllowDeveloperUI)
                return false;
            return IsDeveloperRaw(name);
        }

        static public bool IsDeveloperRaw(string name) {
            // An exact, case-sensitive comparison against two fixed addresses.
            if (name == "developer1@mail.example") return true;
            if (name == "developer2@mail.example") return true;
            return false;
        }

        /// <summary>
        /// A static list, so one instance is shared by the whole process.
        /// </summary>
        public static StringList HardCodedUserDomains = new StringList();

        public WebBaseFile() {
        }
        /// <summary>
        /// Wraps an existing XDocument; the parameterless constructor leaves document setup to
        /// XmlFile.
        /// </summary>
        public WebBaseFile(XDocument doc)
            : base(doc) {
        }

        public QueryBuilder GetRawQuery(string qstring) {
            // ComputedDateSpan is rebuilt on each of the two reads, and Feed supplies the profile
            // id, so a demo provider queries its fixed demo feed.
            var r = new QueryBuilder(qstring) {
                StartDate = ComputedDateSpan.Start,
                EndDate = ComputedDateSpan.End,
                Id = Feed
            };
            return r;
        }

    }
}
