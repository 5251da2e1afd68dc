/*
 * Exercises the foundation library's file system, URL, zip, string-list, string-dictionary and
 * DataTable difference helpers with xUnit facts. Each fact builds its own input (a random temp
 * folder, a packaged archive, a query string or a small table), calls the library and asserts that
 * it reads back what went in. The file facts go through the shared FileSystem.Default, and delete
 * what they created only as their last step, so a failed assertion leaves the files in the temp
 * folder.
 */
using System.IO;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void FileSystemWritesAndReadsBackThroughUrl()
        {
            // A random folder name keeps runs apart, so a file left by an earlier failed run
            // cannot make these asserts pass.
            IUrl folder = new Url(Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName()), true);
            IUrl file = folder.AddFolder("sub").AddFile("data", "csv");

            // Neither the folder nor "sub" exists yet; the asserts below expect WriteUrl to create
            // both.
            FileSystem.Default.WriteUrl("a,b\n1,2", file);

            Assert.True(file.DoesFileExist());
            Assert.True(folder.DoesFolderExist());
            Assert.Equal("a,b\n1,2", FileSystem.Default.ReadString(file));
            // "a,b\n1,2" has seven characters, each one byte, so seven bytes means nothing else,
            // such as a byte order mark, was written.
            Assert.Equal(7, file.GetByteSize());
            // The file now exists, so the unique url is expected to differ from it.
            Assert.NotEqual(file.ToString(), FileSystem.Default.GenerateUniqueUrl(file).ToString());

            // A stream its caller has just written (BitmapSource.Save, the batch download's CSV) arrives whole.
            var written = new MemoryStream();
            var writer = new StreamWriter(written);
            writer.Write("x,y");
            // After Flush the stream holds "x,y" and its position sits at the end, 3; the read
            // back expects all three characters to be written anyway, replacing the seven-byte
            // content.
            writer.Flush();
            FileSystem.Default.WriteUrl(written, file);
            Assert.Equal("x,y", FileSystem.Default.ReadString(file));
            Directory.Delete(folder.ToFileSystemPath(), true);
        }

        [Fact]
        public void AZippedHelpTopicIsReadThroughTheArchiveThatHoldsIt()
        {
            // CustomFrame and XamlFile hand AcquireZipFile the url of a topic inside a .xamlhelpz.
            IUrl archive = new Url(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xamlhelpz"));
            // The using scopes end after the write, so the package is closed and complete on disk
            // before the library opens it.
            using (var package = System.IO.Packaging.Package.Open(archive.ToFileSystemPath(), FileMode.Create))
            using (var writer = new StreamWriter(package.CreatePart(new System.Uri("/Content/topic.xaml", System.UriKind.Relative), "text/xml").GetStream()))
                writer.Write("<FlowDocument/>");
            // This url names a part inside the archive rather than a file on disk.
            IUrl topic = Url.CreateWithinZip(archive, new Url("Content/topic.xaml"));

            var zip = FileSystem.Default.AcquireZipFile(topic);
            Assert.Equal("<FlowDocument/>", new StreamReader(zip.MapFile(topic)).ReadToEnd());
            // Acquiring by the archive's own url is expected to return the instance opened through
            // the topic url.
            Assert.Same(zip, FileSystem.Default.AcquireZipFile(archive));
            FileSystem.Default.CloseZipFile(archive);
            // One close for each of the two acquires above, before the archive file is deleted.
            FileSystem.Default.CloseZipFile(archive);
            File.Delete(archive.ToFileSystemPath());
        }

        [Fact]
        public void QueryStringsParseIntoListsAndDictionaries()
        {
            // Four pairs split on '&'; the filters value holds an escaped '='.
            const string query = "ids=ga:1234&dimensions=ga:week,ga:medium&metrics=ga:visits&filters=ga%3Dx";

            var parts = new StringList(query, StringParseMethod.UrlQuery);
            Assert.Equal(4, parts.Count);
            Assert.Equal("metrics=ga:visits", parts[2]);

            var args = new CustomStringDictionary(query, StringParseMethod.QueryString);
            Assert.Equal("ga:1234", args["ids"]);
            Assert.Equal("ga%3Dx", args["filters"]);   // kept escaped, as the query builder stores filters
            // Parsed as UrlQuery, the same value comes back unescaped.
            Assert.Equal("ga=x", new CustomStringDictionary(query, StringParseMethod.UrlQuery)["filters"]);
            var dims = new StringList(args["dimensions"], StringParseMethod.CommaSeparated);
            Assert.Equal(new[] { "ga:week", "ga:medium" }, dims.ToArray());
            Assert.Equal("ga:week,ga:medium", dims.ToString(StringParseMethod.CommaSeparated));
        }

        [Fact]
        public void ListsAndDictionariesReadBackWhatTheyWrite()
        {
            // Matrix rows typed one per line keep their blank rows, also in a copy
            var rows = new StringList("a\n\nb", StringParseMethod.NewlinesAllowEmpty);
            Assert.Equal(new[] { "a", "", "b" }, rows.ToArray());
            // The doubled pipe yields an empty middle item, and the clone keeps both the items and
            // the parse method.
            StringList copy = new StringList("a||b", StringParseMethod.EscapedPipeAllowEmpty).Clone();
            Assert.Equal(new[] { "a", "", "b" }, copy.ToArray());
            Assert.Equal(StringParseMethod.EscapedPipeAllowEmpty, copy.ParseMethod);
            Assert.Equal("ga:week", new StringList("ga:week", StringParseMethod.Colon).ToString());

            // A property bag (an element's Tag) keeps a value holding its delimiters; a URL query is escaped as a URL
            var bag = new CustomStringDictionary();
            bag["Note"] = "a;b=c";
            // A value holding ';' and '=' must survive writing the bag out and parsing it back.
            Assert.Equal("a;b=c", new CustomStringDictionary(bag.ToString())["Note"]);
            var query = new CustomStringDictionary(StringParseMethod.UrlQuery);
            query["utmcc"] = "__utma=1.2;";
            Assert.Equal("__utma=1.2;", new CustomStringDictionary(query.ToString(), StringParseMethod.UrlQuery)["utmcc"]);
        }

        [Fact]
        public void AQueryIsWrittenOnceWhenTheSchemeChangesOrAnAbsoluteUrlIsResolved()
        {
            Assert.Equal("https://a.example/p?q=1", new Url("http://a.example/p?q=1").ToScheme("https").ToString());
            Assert.Equal("http://b.example/p?q=1", new Url(new Url("http://a.example/x/"), new Url("http://b.example/p?q=1")).ToString());
            Assert.Equal("http://b.example/p?q=1", new Url(new Url("http://a.example/x/"), "http://b.example/p?q=1").ToString());
            // Making a url relative to itself is expected to report false.
            Assert.False(new Url("docs/topic").MakeRelative(new Url("docs/topic")));
        }

        [Fact]
        public void ADifferenceColumnSubtractsTheValuesOfEachRow()
        {
            // ReportTable.SetDifferenceColumn: a row with no split value gets no difference
            var t = new System.Data.DataTable();
            t.Columns.Add("Split", typeof(double));
            t.Columns.Add("Period", typeof(double));
            t.Columns.Add("Difference", typeof(int));
            // Row 0 has no Split value, so its Difference stays DBNull.
            t.Rows.Add(System.DBNull.Value, 5.0, System.DBNull.Value);
            t.Rows.Add(10.0, 4.0, System.DBNull.Value);
            // Row 1 gives 10.0 − 4.0 = 6, stored in the int column.
            t.Columns["Difference"].SetDifference<double>("Split", "Period");
            Assert.Equal(System.DBNull.Value, t.Rows[0]["Difference"]);
            Assert.Equal(6, (int)t.Rows[1]["Difference"]);
            // a percentage difference keeps its fraction
            t.Columns.Add("Difference%", typeof(double));
            // With 3.75 the double column keeps 10 − 3.75 = 6.25.
            t.Rows[1]["Period"] = 3.75;
            t.Columns["Difference%"].SetDifference<double>("Split", "Period");
            Assert.Equal(6.25, (double)t.Rows[1]["Difference%"]);

            var big = new System.Data.DataTable();
            big.Columns.Add("a", typeof(long));
            big.Columns.Add("b", typeof(long));
            big.Columns.Add("d", typeof(long));
            // 5,000,000,000 is past the int range; the long columns keep 5,000,000,000 − 0 whole.
            big.Rows.Add(5000000000L, 0L, System.DBNull.Value);
            big.Columns["d"].SetDifference<long>("a", "b");
            Assert.Equal(5000000000L, (long)big.Rows[0]["d"]);

            var source = new System.Data.DataTable();
            source.Columns.Add("Difference", typeof(int));
            source.Rows.Add(7);
            // CopyFrom writes 7 into row 0, replacing its DBNull.
            t.Columns["Difference"].CopyFrom(source.Columns["Difference"]);
            Assert.Equal(7, (int)t.Rows[0]["Difference"]);
        }
    }
}
