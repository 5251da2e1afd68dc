using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using GoogleAnalyticsStandIn;
using Xunit;

namespace BELRIDOR.Tests
{
    // The TELDEDOR library (BELRIDOR.WebAnalyticsLibrary) under Mono: queries, data archives and the Google Analytics sign-in and
    // account feed through the stand-in. (Downloading a data table builds a ReportTable, whose fields are
    // of WPF types: that part does not load under Mono.)
    public class WebAnalyticsTests
    {
        /// <summary>
        /// Each call names a new random file under one shared temp folder, so no two tests write
        /// the same file.
        /// </summary>
        static IUrl TempFile(string extension)
        {
            return new Url(Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName() + "." + extension));
        }

        // A query as DataFeed pages through it: parsed, changed and written back as the data feed gets it.
        [Fact]
        public void QueryBuilderParsesAndWritesBackFiltersAndPaging()
        {
            // The filters are percent-encoded as in a feed URL (%3D%3D is "==", %3E is ">"), and
            // ';' joins them with AND. The parsed Left and Right come back decoded.
            var q = new QueryBuilder("ids=ga:12345&dimensions=ga:date,ga:medium&metrics=ga:visits,ga:pageviews"
                + "&filters=ga:medium%3D%3Dorganic;ga:visits%3E10&start-date=2009-01-01&end-date=2009-01-31&max-results=10");

            Assert.Equal("ga:12345", q.Id);
            Assert.Equal(new[] { "ga:date", "ga:medium" }, q.Dimensions.ToArray());
            Assert.Equal(new[] { "ga:visits", "ga:pageviews" }, q.Metrics.ToArray());
            Assert.Equal(new DateTime(2009, 1, 31), q.EndDate);
            Assert.Equal(10, q.MaxResults);
            // The string has no start-index, so StartIndex stays null and does not default to 1.
            Assert.Null(q.StartIndex);
            var filters = q.Filters.Filters.ToArray();
            Assert.Equal(2, filters.Length);
            Assert.Equal("ga:medium", filters[0].Left);
            Assert.Equal("organic", filters[0].Right);

            // the next chunk, with one more filter
            q.StartIndex = 11;
            q.AddFilter("ga:country", Op.Equals, "Japan");

            // Round trip through ToString: everything set on q must survive being written and
            // parsed again. The whole filter string is compared, so order and escaping must match
            // as well.
            var again = new QueryBuilder(q.ToString());
            Assert.Equal(11, again.StartIndex);
            Assert.Equal(10, again.MaxResults);
            Assert.Equal(new DateTime(2009, 1, 1), again.StartDate);
            Assert.Equal(new[] { "ga:visits", "ga:pageviews" }, again.Metrics.ToArray());
            Assert.Equal(q.Filters.ToString(), again.Filters.ToString());
            Assert.Contains(again.Filters.Filters, f => f.Left == "ga:country" && f.Right == "Japan");
            // The original ga:visits filter is still there beside the new one, because AddFilter
            // adds to the filters and does not replace them.
            Assert.Contains(again.Filters.Filters, f => f.Left == "ga:visits" && f.Right == "10");
        }

        // The batch download's visit types, one query each: each gets its own filter (Any none).
        [Fact]
        public void SetVisitTypeGivesEachBatchVisitTypeItsOwnFilter()
        {
            // Any yields an empty string. Every other visit type yields a filter starting with
            // ';', so it is ANDed onto the filters the query already holds.
            var filters = new[] { VisitType.Any, VisitType.NotBounce, VisitType.KeyEvent, VisitType.FirstSession, VisitType.RepeatSession }
                .Select(vt => { var q = new QueryBuilder("metrics=ga:visits"); q.SetVisitType(vt); return q.Filters.ToString(); });
            // NotBounce joins two conditions with ',', which is OR: visit count not 1 or page
            // depth not 1. KeyEvent uses a regular-expression match on categories beginning
            // "Custom|", with the pipe escaped so it is not read as alternation.
            Assert.Equal(new[] { "", ";ga:visitCount!%3D1,ga:pageDepth!%3D1", ";ga:eventCategory%3D~^Custom\\|", ";ga:visitCount%3D%3D1", ";ga:visitCount!%3D1" }, filters);
        }

        // A report's pages and media as filters: a filter path after a category adds no empty alternative
        // (which matches every page), and the medium "(none)" is matched as written.
        [Fact]
        public void PageAndMediaFiltersMatchOnlyWhatIsListed()
        {
            // "/news/" becomes ^/news(/|$). The folder and everything below it match, but
            // "/newsletter" does not.
            var category = new QueryPath(QueryPath.Type.Category, "/news/", null);
            var filter = new QueryPath(QueryPath.Type.Filter, null, null) { Filters = new[] { new QueryPathFilter(QueryPathFilter.Type.Ends, ".pdf") } };
            var pages = new FilterBuilder("");
            // The filter path has no category of its own. The expected value has exactly two
            // alternatives and no empty "()" term.
            pages.AddPagePathFilter(CategoryFilter.Safe, LogOp.And, FilterType.Include, new[] { category, filter });
            Assert.Equal("(^/news(/|$))|(\\.pdf$)", pages.Filters.Single(f => f.Left == "ga:pagePath").UnescapedRight);

            var q = new QueryBuilder("metrics=ga:visits");
            q.SetMedia(FilterType.Include, new[] { "(none)", "organic" });
            var media = q.Filters.Filters.Single(f => f.Left == "ga:medium").UnescapedRight;
            // media is the pattern here. Its parentheses must be escaped so that it matches the
            // literal text "(none)" and not the bare word "none".
            Assert.Matches(media, "(none)");
            Assert.DoesNotMatch(media, "none");
        }

        // A data archive as the batch download writes one (analytics file, archive info, log, cached tables)
        // and as the editor opens it again.
        [Fact]
        public void DataArchiveWritesAndReadsBackItsFiles()
        {
            var archive = TempFile(DataArchive.Extension);
            FileSystem.Default.WriteUrl("", archive);
            var table = TempFile("tbl");
            FileSystem.Default.WriteUrl("cached table data", table);

            var settings = new TeldedorWebAnalyticsFile();
            settings.Provider = Provider.Google;
            settings.Feed = "ga:12345";
            settings.WebSiteAddress = "www.example.org";

            using (var writer = new DataArchive())
            {
                writer.CreatePackage(archive);
                writer.AddAnalyticsFile(settings);
                writer.AddCacheFile(table);
                writer.AddCacheFile(table); // a table already there is not added twice
                writer.AddLogFile("Archive generation ended");
                writer.AddArchiveFile(new DataArchiveFile { Statistics = true, ROW = true });
                // The package is closed before the reader below opens the same file.
                writer.ClosePackage();
            }

            using (var reader = new DataArchive())
            {
                reader.OpenPackage(archive);

                Assert.True(reader.ArchiveFile.Statistics);
                Assert.True(reader.ArchiveFile.ROW);
                Assert.False(reader.ArchiveFile.ROP);
                // The analytics file comes back as the concrete type that was written.
                Assert.IsType<TeldedorWebAnalyticsFile>(reader.AnalyticsFile);
                Assert.Equal(Provider.Google, reader.AnalyticsFile.Provider);
                Assert.Equal("www.example.org", reader.AnalyticsFile.WebSiteAddress);
                Assert.Same(reader, reader.AnalyticsFile.Archive);
                Assert.Equal("Archive", reader.AnalyticsFile.Feed); // its tables come from the archive now

                // The lookup uses the same url that was given to AddCacheFile. A name that was
                // never added gives null, not an exception.
                var cached = reader.GetCacheFile(table);
                Assert.NotNull(cached);
                Assert.Equal("cached table data", FileSystem.Default.ReadString(cached));
                Assert.Null(reader.GetCacheFile(new Url("missing.tbl")));
            }
        }

        // The embedded: files as the program reads them (WPF's Application.GetResourceStream, which Mono
        // lacks): from the g.resources of the assembly the url names.
        sealed class EmbeddedFiles : IResourceManager
        {
            /// <summary>
            /// The url's top segment names both the assembly and its "&lt;name&gt;.g.resources"
            /// stream. The rest of the path is compared lowercased against the keys.
            /// </summary>
            public Stream GetResourceStream(IUrl url)
            {
                var assembly = Assembly.Load(url.TopSegment);
                // The entry is copied out so the returned stream does not depend on the reader,
                // which the using block closes.
                using (var reader = new ResourceReader(assembly.GetManifestResourceStream(url.TopSegment + ".g.resources")))
                    foreach (DictionaryEntry e in reader)
                        if ((string)e.Key == url.ToPopLeft().ToString().ToLowerInvariant())
                            return FileSystem.CopyStream((Stream)e.Value);
                // A missing entry throws IOException and does not return null.
                // DoesResourceStreamExist relies on that to answer false.
                throw new IOException("No embedded file " + url);
            }

            public bool DoesResourceStreamExist(IUrl url)
            {
                try { return GetResourceStream(url) != null; }
                catch (IOException) { return false; }
            }
        }

        /// <summary>
        /// xUnit creates a new instance for every test, so every test finds its embedded files
        /// through this manager.
        /// </summary>
        public WebAnalyticsTests()
        {
            FileSystem.ResourceManager = new EmbeddedFiles();
        }

        // Every date calculation goes through the test periods of Dates.xml; the scheduled and
        // selected reports name theirs by year.
        [Fact]
        public void TestPeriodsLoadFromDatesXml()
        {
            DateRange year = TestPeriodCollection.Default.FindSmartString("2009").Value;
            Assert.Equal(new DateTime(2009, 1, 1), year.GetComputedStartDate(null, null));
            // Both ends are inclusive: 1 January to 31 December.
            Assert.Equal(new DateTime(2009, 12, 31), year.GetComputedEndDate(null, null));
        }

        // A new template's provider is the non-profit demo sheet: the template reads its dates from the
        // sheet's Backend, and a report finds the sheet's tables by section.
        [Fact]
        public void ANewTemplateReadsTheNonProfitDemoSheet()
        {
            var template = new TeldedorWebAnalyticsFile();
            Assert.Same(ReportSheet.Demo_NonProfitOrganization, template.ReportSheet);
            Assert.Equal(new DateTime(2009, 1, 1), template.ComputedDateSpan.Start);
            Assert.Equal("Demo", template.Feed);

            XDocument info;
            var visits = template.ReportSheet.LookupTable("1.1", "Visits over time", out info);
            Assert.Equal("Time", info.Root.Element("LabelsColumn").Value);
            Assert.Equal(13, visits.Rows.Count);
            Assert.Equal(21615, visits.Rows[12]["AllVisitors"]);
            // A section and title that the sheet lacks give null, not an exception.
            Assert.Null(template.ReportSheet.LookupTable("1.3", "Visit types over time", out info));
        }

        // A signed-in template with several areas (GreatSelectDialogPage sets them): saved and opened again,
        // a city with a comma in its name stays one city.
        [Fact]
        public void ATemplateKeepsSeveralAreasThroughSaveAndLoad()
        {
            var template = new TeldedorWebAnalyticsFile();
            template.Provider = Provider.Google;
            template.Countries = new[] { "Japan", "United States" };
            // This name contains a comma. If the list were stored comma-joined, it would come back
            // as two cities.
            template.Cities = new[] { "Tokyo", "Washington, D.C." };
            var url = TempFile("teldedor");
            template.Save(url);

            // The file is loaded into a fresh object, so every value checked comes from the saved
            // file.
            var again = new TeldedorWebAnalyticsFile();
            again.Load(url);
            Assert.Equal(new[] { "Japan", "United States" }, again.Countries.ToArray());
            Assert.Equal(new[] { "Tokyo", "Washington, D.C." }, again.Cities.ToArray());
        }

        // The stand-in on a free port of this machine, with DataFeed pointed at it.
        sealed class StandIn : IDisposable
        {
            readonly GoogleAnalyticsServer _mServer;
            /// <summary>
            /// Field initializers run before the constructor body, so this holds the address from
            /// before Start replaces it. Dispose puts it back.
            /// </summary>
            readonly string _mOldAddress = GoogleAnalyticsAddresses.GoogleServer;

            public StandIn()
            {
                var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData.xml");
                _mServer = new GoogleAnalyticsServer(AnalyticsData.Load(data));
                // Start returns the address on a free port. Every DataFeed created afterwards uses
                // it until Dispose.
                GoogleAnalyticsAddresses.GoogleServer = _mServer.Start();
            }

            public void Dispose()
            {
                GoogleAnalyticsAddresses.GoogleServer = _mOldAddress;
                _mServer.Dispose();
            }
        }

        // Sign-in as the console program (Console.WebAnalytics) does it: ClientLogin hands out the token the feeds need.
        [Fact]
        public void TryLoginKeepsTheTokenOrTheError()
        {
            using (new StandIn())
            {
                var feed = new DataFeed();
                Assert.True(feed.TryLogin("analyst@example.org", "correct-horse"));
                Assert.False(string.IsNullOrEmpty(feed.LoginToken));

                var wrong = new DataFeed();
                // Only the right password signs in; this one gets 403 Forbidden.
                Assert.False(wrong.TryLogin("analyst@example.org", "wrong"));
                Assert.True(string.IsNullOrEmpty(wrong.LoginToken));
                // A failed sign-in returns false and does not throw. The WebException, with its
                // HTTP response, is kept in ExecContext.LastException.
                var error = Assert.IsType<WebException>(wrong.ExecContext.LastException);
                Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)error.Response).StatusCode);
            }
        }

        // The profile choice: the account feed lists the signed-in account's profiles; without a
        // valid token it is refused.
        [Fact]
        public void DownloadAccountDataListsTheProfilesOfTheSignedInAccount()
        {
            using (new StandIn())
            {
                var feed = new DataFeed();
                // Without a token the account feed is refused. The Try form reports that as false
                // and keeps the exception.
                Assert.False(feed.TryDownloadAccountData());
                Assert.IsType<WebException>(feed.ExecContext.LastException);

                Assert.True(feed.TryLogin("analyst@example.org", "correct-horse"));
                // The token kept by TryLogin on this same feed is what the account feed then
                // accepts.
                feed.DownloadAccountData();

                Assert.NotEmpty(feed.UserEntries);
                var profile = feed.UserEntries.First();
                Assert.Equal("ga:12345", profile.ProfileId);
                Assert.Equal("UA-1001-1", profile.WebPropertyId);
                Assert.Equal("Example Org", profile.AccountName);
                Assert.Equal("www.example.org", profile.Title);
                // Every profile listed belongs to the one signed-in account.
                Assert.All(feed.UserEntries, e => Assert.Equal("1001", e.AccountId));
            }
        }
    }
}
