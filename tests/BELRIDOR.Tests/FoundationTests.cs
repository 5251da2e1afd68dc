using System.IO;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void FileSystemWritesAndReadsBackThroughUrl()
        {
            IUrl folder = new Url(Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName()), true);
            IUrl file = folder.AddFolder("sub").AddFile("data", "csv");

            FileSystem.Default.WriteUrl("a,b\n1,2", file);

            Assert.True(file.DoesFileExist());
            Assert.True(folder.DoesFolderExist());
            Assert.Equal("a,b\n1,2", FileSystem.Default.ReadString(file));
            Assert.Equal(7, file.GetByteSize());
            Assert.NotEqual(file.ToString(), FileSystem.Default.GenerateUniqueUrl(file).ToString());

            // A stream its caller has just written (BitmapSource.Save, the batch download's CSV) arrives whole.
            var written = new MemoryStream();
            var writer = new StreamWriter(written);
            writer.Write("x,y");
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
            using (var package = System.IO.Packaging.Package.Open(archive.ToFileSystemPath(), FileMode.Create))
            using (var writer = new StreamWriter(package.CreatePart(new System.Uri("/Content/topic.xaml", System.UriKind.Relative), "text/xml").GetStream()))
                writer.Write("<FlowDocument/>");
            IUrl topic = Url.CreateWithinZip(archive, new Url("Content/topic.xaml"));

            var zip = FileSystem.Default.AcquireZipFile(topic);
            Assert.Equal("<FlowDocument/>", new StreamReader(zip.MapFile(topic)).ReadToEnd());
            Assert.Same(zip, FileSystem.Default.AcquireZipFile(archive));
            FileSystem.Default.CloseZipFile(archive);
            FileSystem.Default.CloseZipFile(archive);
            File.Delete(archive.ToFileSystemPath());
        }

        [Fact]
        public void QueryStringsParseIntoListsAndDictionaries()
        {
            const string query = "ids=ga:1234&dimensions=ga:week,ga:medium&metrics=ga:visits&filters=ga%3Dx";

            var parts = new StringList(query, StringParseMethod.UrlQuery);
            Assert.Equal(4, parts.Count);
            Assert.Equal("metrics=ga:visits", parts[2]);

            var args = new CustomStringDictionary(query, StringParseMethod.QueryString);
            Assert.Equal("ga:1234", args["ids"]);
            Assert.Equal("ga%3Dx", args["filters"]);   // kept escaped, as the query builder stores filters
            Assert.Equal("ga=x", new CustomStringDictionary(query, StringParseMethod.UrlQuery)["filters"]);
            var dims = new StringList(args["dimensions"], StringParseMethod.CommaSeparated);
            Assert.Equal(new[] { "ga:week", "ga:medium" }, dims.ToArray());
            Assert.Equal("ga:week,ga:medium", dims.ToString(StringParseMethod.CommaSeparated));
        }
    }
}
