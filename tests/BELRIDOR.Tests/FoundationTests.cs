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
            Directory.Delete(folder.ToFileSystemPath(), true);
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
