/*
 * Provides the fixed list of Google Analytics dimensions a user can choose from. Each key is the
 * ga: identifier itself, the same form UIPage looks up as DataTable column names, and each label
 * is lowercase readable text. The entries are grouped by topic: visitor system and location, time,
 * visit behaviour, traffic source, pages, ecommerce, site search, navigation and events. Nothing
 * is computed; the constructor only passes its flags to UIValueCollection and adds the pairs.
 */
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class DimensionUIValueCollection : UIValueCollection
    {
        public DimensionUIValueCollection()
            : this(false, false)
        {
        }

        public DimensionUIValueCollection(bool addAsIs, bool addDefault)
            : base(addAsIs, addDefault)
        {
            // Browser, connection and location dimensions, from continent down to city.
            Add("ga:browser", "browser");
            Add("ga:browserVersion", "browser version");
            Add("ga:connectionSpeed", "connection speed");
            Add("ga:continent", "continent");
            Add("ga:country", "country");
            Add("ga:region", "region");
            Add("ga:city", "city");
            // Calendar and clock dimensions, from year down to hour.
            Add("ga:year", "year");
            Add("ga:week", "week");
            Add("ga:date", "date");
            Add("ga:day", "day");
            Add("ga:hour", "hour");
            Add("ga:daysSinceLastVisit", "days since last visit");
            Add("ga:flashVersion", "flash version");
            Add("ga:hostname", "hostname");
            Add("ga:javaEnabled", "java enabled");
            Add("ga:language", "language");
            Add("ga:latitude", "latitude");
            Add("ga:longitude", "longitude");
            Add("ga:month", "month");
            Add("ga:networkDomain", "network domain");
            Add("ga:networkLocation", "network location");
            Add("ga:pageDepth", "page depth");
            Add("ga:operatingSystem", "operating system");
            Add("ga:operatingSystemVersion", "operating system version");
            Add("ga:screenColors", "screen colors");
            Add("ga:screenResolution", "screen resolution");
            Add("ga:subContinent", "subcontinent");
            Add("ga:userDefinedValue", "user defined value");
            Add("ga:visitCount", "visit count");
            Add("ga:visitLength", "visit length");
            Add("ga:visitorType", "visitor type");
            // Advertising and traffic-source dimensions.
            Add("ga:adContent", "ad content");
            Add("ga:adGroup", "ad group");
            Add("ga:adSlot", "ad slot");
            Add("ga:adSlotPosition", "ad slot position");
            Add("ga:campaign", "campaing");
            Add("ga:keyword", "keyword");
            Add("ga:medium", "medium");
            Add("ga:referralPath", "referral path");
            Add("ga:source", "source");
            // These three path keys are the columns UIPage checks when it picks a page path,
            // though it checks them in the reverse order: ga:pagePath first, then
            // ga:landingPagePath, then ga:exitPagePath.
            Add("ga:exitPagePath", "exit page path");
            Add("ga:landingPagePath", "landing page path");
            Add("ga:pagePath", "page path");
            // UIPage reads ga:pageTitle from every row without checking, so a result table built
            // for UIPage must include this dimension.
            Add("ga:pageTitle", "page title");
            Add("ga:secondPagePath", "second page path");
            // Ecommerce dimensions for transactions and products.
            Add("ga:affiliation", "affiliation");
            Add("ga:daysToTransaction", "days to transaction");
            Add("ga:productCategory", "product category");
            Add("ga:productName", "product name");
            Add("ga:productSku", "product sku");
            Add("ga:transactionId", "transaction id");
            Add("ga:visitsToTransaction", "visits to transaction");
            // Internal site search dimensions.
            Add("ga:searchCategory", "search category");
            Add("ga:searchDestinationPage", "search destination page");
            Add("ga:searchKeyword", "search keyword");
            Add("ga:searchKeywordRefinement", "search keyword refinement");
            Add("ga:searchStartPage", "search start page");
            Add("ga:searchUsed", "search used");
            // Navigation between pages, followed by the event dimensions.
            Add("ga:nextPagePath", "next page path");
            Add("ga:previousPagePath", "previous page path");
            Add("ga:eventCategory", "event category");
            Add("ga:eventAction", "event action");
            Add("ga:eventLabel", "event label");
        }
    }
}
