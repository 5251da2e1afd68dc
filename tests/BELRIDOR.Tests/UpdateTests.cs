using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.Stubs.UpdateServer;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// Check for Updates and the start page's news against the update server's stand-in
    /// (stubs/UpdateServer), reached through the WebServiceAddresses.UpdateServer setting.
    /// DownloadUpdateFile, CheckForUpdatesDialogPage and the start page are WPF-typed (they extend or
    /// derive from System.Windows.Application and Window/Pane) and do not load under Mono: the tests
    /// make their request as DownloadUpdateFile makes it (Url arguments, XmlReader) and read the answer
    /// with UpdateFile and the rules StartCheckForUpdates and the dialog apply.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        const string ProductCode = "{B9E093E3-8872-4AE9-A4FC-740C3C67460B}";
        /// <summary>
        /// A random folder keeps the zips of parallel runs apart.
        /// </summary>
        readonly string _mFolder = Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName());
        readonly UpdateServerStandIn _mServer;
        readonly string _mSavedServer = WebServiceAddresses.UpdateServer;

        public UpdateTests()
        {
            Directory.CreateDirectory(_mFolder);
            foreach (string version in new[] { "1.0.5.0", "1.1.0.0" })
                using (var zip = new Ionic.Zip.ZipFile())
                {
                    zip.AddEntry("App.HelpBrowser.exe", "version " + version);
                    zip.Save(Path.Combine(_mFolder, "DocViewer_" + version + ".zip"));
                }
            _mServer = new UpdateServerStandIn(_mFolder);
            WebServiceAddresses.UpdateServer = _mServer.Start();
        }

        public void Dispose()
        {
            WebServiceAddresses.UpdateServer = _mSavedServer;
            _mServer.Dispose();
            Directory.Delete(_mFolder, true);
        }

        /// <summary>ExtensionMethods_Application.DownloadUpdateFile, as Check for Updates calls it.</summary>
        static UpdateFile DownloadUpdateFile(string version)
        {
            Url url = new Url(WebServiceAddresses.OnUpdateServer("http://www.vendor-one.example/updates/CheckVersion.aspx"));
            url.SetArgument("app", "Doc Viewer V1.0");
            url.SetArgument("registryroot", "DocViewer");
            url.SetArgument("version", version);
            url.SetArgument("productcode", ProductCode);
            url.SetArgument("checktime", CheckTime.User.ToString());
            // No personal code is sent, as for a user without one.
            url.SetArgument("personalcode", (string)null);

            // With DTD processing prohibited, the reader throws on an answer that carries a DTD.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
            XDocument doc;
            using (XmlReader reader = XmlReader.Create(url.ToString(), settings))
                doc = XDocument.Load(reader);
            return new UpdateFile(doc);
        }

        [Fact]
        public void AnOlderVersionIsOfferedTheNewestUpdateAndItsZip()
        {
            UpdateFile file = DownloadUpdateFile("1.0.0.0");

            Assert.Equal("1.1.0.0", file.AvailableVersion);
            Assert.Null(file.AvailableVersionForPurchase);

            // CheckForUpdatesDialogPage downloads the zip the answer names (Pane.DownloadFile)
            IUrl downloaded = new Url(_mFolder, true).AddFile("downloaded", "zip");
            using (var client = new WebClient())
                client.DownloadFile(file.AvailableZip.ToSystemUri(), downloaded.ToFileSystemPath());
            using (var zip = Ionic.Zip.ZipFile.Read(downloaded.ToFileSystemPath()))
            using (var reader = new StreamReader(zip["App.HelpBrowser.exe"].OpenReader()))
                Assert.Equal("version 1.1.0.0", reader.ReadToEnd());
        }

        [Fact]
        public void TheNewestVersionIsOfferedNoUpdate()
        {
            UpdateFile file = DownloadUpdateFile("1.1.0.0");

            // When there is no newer version, neither a version nor a zip is named.
            Assert.Null(file.AvailableVersion);
            Assert.Null(file.AvailableZip);
        }

        [Fact]
        public void TheStartPageSeesTheNewsAsChanged()
        {
            // StartPagePane.OnDownloadApplicationNews: only a Last-Modified later than the last download is read
            var request = WebRequest.Create(WebServiceAddresses.OnUpdateServer("http://www.vendor-one.example/news/DocViewer/News_V1.0.xaml"));
            using (WebResponse response = request.GetResponse())
            {
                // A missing header gives DateTime.MinValue, so the assert below shows the header
                // is present.
                DateTime remoteDate = response.Headers[HttpResponseHeader.LastModified].GetDateTimeValue(DateTime.MinValue);
                Assert.True(remoteDate > DateTime.MinValue);
                // The news must be a XAML FlowDocument.
                Assert.Equal("FlowDocument", XDocument.Load(response.GetResponseStream()).Root.Name.LocalName);
            }
        }
    }
}
