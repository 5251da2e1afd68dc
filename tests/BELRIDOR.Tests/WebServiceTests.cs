using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using BELRIDOR.AppLibrary;
using BELRIDOR.AppLibrary.BasicServiceReference;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.Stubs.Servers;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// Bug reports, help-system input and submissions sent through the library's own SOAP clients
    /// to the stand-ins of the product's servers (stubs/Servers), started here on this machine.
    /// The calls are made as the WPF code makes them (UserMessenger.TryUploadToExceptionServer,
    /// HelpPane.SubmitInput), whose dialogs do not load under Mono.
    /// </summary>
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// A random folder name for each test class instance, and xUnit creates a new instance for
        /// each test, so tests never share written files.
        /// </summary>
        readonly string _mFolder = Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName());

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, so the check lets a test that never
            // created the folder dispose without error; the true flag removes the subfolders as
            // well.
            if (Directory.Exists(_mFolder)) Directory.Delete(_mFolder, true);
        }

        static BasicWebServiceSoapClient BasicClient(string address)
        {
            var binding = new BasicHttpBinding();
            binding.Name = "BasicServices";
            return new BasicWebServiceSoapClient(binding, new EndpointAddress(address));
        }

        [Fact]
        public void ABugReportWithItsAttachmentArrivesAtTheExceptionServer()
        {
            IUrl attachment = new Url(_mFolder, true).AddFile("screen", "txt");
            FileSystem.Default.WriteUrl("what the screen showed", attachment);

            // ReportBugBasicDialogPage: the report as saved by the editor, then the upload copy
            var report = new BugReportFile();
            report.ApplicationName = "Doc Viewer V1";
            report.ApplicationArea = ApplicationArea.HelpSystem;
            report.MessageRoot.Value = "The index pane stays empty.";
            // Recipients and attachments are set only on the clone, so the report stays as the
            // editor saved it while the copy carries the upload-only data.
            var upload = (BugReportFile)report.Clone();
            upload.Recipients = "support@example.com";
            upload.StoreAttachments(new[] { attachment });

            using (var server = new BasicServiceStandIn())
            {
                string saved = WebServiceAddresses.ExceptionServer;
                WebServiceAddresses.ExceptionServer = server.Start();
                try
                {
                    BasicClient(WebServiceAddresses.ExceptionServer).SubmitErrorReport(
                        ErrorReport.BugReport.ToString(), "DocViewer", "1.0.0.0", upload.SaveToString());
                }
                finally
                {
                    WebServiceAddresses.ExceptionServer = saved;
                }

                // Single also checks that exactly one report was recorded.
                var received = server.ErrorReports.Single();
                Assert.Equal("BugReport", received.Type);
                Assert.Equal("DocViewer", received.RegRoot);

                var arrived = new BugReportFile();
                arrived.Load(received.Xml);
                Assert.Equal("The index pane stays empty.", arrived.MessageRoot.Value);
                Assert.Equal("support@example.com", arrived.Recipients);
                Assert.Equal(ApplicationArea.HelpSystem, arrived.ApplicationArea);
                // The attachment is rebuilt from the received XML into its own subfolder, so the
                // text read back proves it travelled inside the report rather than coming from the
                // original file.
                IUrl unloaded = arrived.UnloadAttachments(new Url(_mFolder, true).AddFolder("received")).Single();
                Assert.Equal("what the screen showed", FileSystem.Default.ReadString(unloaded));
            }
        }

        [Fact]
        public void TheUsersInputToAHelpSystemArrivesAtTheDocInputServer()
        {
            // HelpSystem.CurrentInput, as HelpPane.SubmitInput sends it
            var input = new UserInputFile();
            input.DocSetId = "survey-7";
            input.Set(0, "Rating", "Value", "good");
            // The second answer is a dictionary, which ParseValue gives back further down as a
            // Dictionary of string to object.
            input.Set(1, "Topics", "Other", new System.Collections.Generic.Dictionary<string, string> { { "Printing", "too small" } });

            using (var server = new BasicServiceStandIn())
            {
                string id = BasicClient(server.Start()).SubmitDocInput(input.SaveToString());

                var received = server.DocInputs.Single();
                Assert.Equal(received.Id.ToString(), id);
                var arrived = new UserInputFile();
                arrived.Load(received.Xml);
                Assert.Equal("survey-7", arrived.DocSetId);
                Assert.Equal("good", arrived.LookupQuestion("Rating").Element("Value").Value);
                var other = (System.Collections.Generic.Dictionary<string, object>)arrived.ParseValue(arrived.LookupQuestion("Topics").Element("Value"));
                Assert.Equal("too small", other["Printing"]);
            }
        }

        [Fact]
        public void AnswersImportedIntoTheSubmissionServerComeBackInItsReport()
        {
            var input = new UserInputFile();
            input.DocSetId = "quiz-1";
            input.Set(0, "Q1", "Value", "yes");

            using (var server = new SubmissionServiceStandIn())
            {
                var client = new SubmissionServiceClient(server.Start());
                // ImportData reports success as a boolean.
                Assert.True(client.ImportData(input));

                XmlFile report = client.GenerateReport("quiz-1");

                // One import of the answer "yes" should yield a single Answer element with a Count
                // attribute of "1".
                var answer = report.Root.Element("Question").Element("Answer");
                Assert.Equal("1", (string)answer.Attribute("Count"));
                Assert.Equal("yes", answer.Value);
            }
        }
    }
}
