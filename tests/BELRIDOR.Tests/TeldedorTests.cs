using System;
using System.Linq;
using System.ServiceModel;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;
using BELRIDOR.WebAnalyticsUILibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// The TELDEDOR program's client of its own server (AnalyticsServiceClient), against the server's
    /// stand-in (stubs/AnalyticsServer) started here, reached through the address setting of the
    /// server name the program uses ("web-analysis"). The account is set up and confirmed on the
    /// server's side (Mono's WCF takes the contract's BeginCreateAccount for the begin half of an
    /// asynchronous CreateAccount and sends it wrongly; .NET sends it as written).
    /// </summary>
    public class TeldedorTests : IDisposable
    {
        const string User = "analyst@example.org";
        const string Password = "correct-horse";

        readonly AnalyticsServiceStandIn _mService = new AnalyticsServiceStandIn();
        /// <summary>
        /// The address setting is static, so it is saved here and restored in Dispose for other
        /// tests.
        /// </summary>
        readonly string _mSavedAddress = AnalyticsServiceAddresses.WebAnalysisServer;

        public TeldedorTests()
        {
            AnalyticsServiceAddresses.WebAnalysisServer = _mService.Start();
            // The returned cookie identifies the account until it is confirmed.
            string cookie = _mService.Server.BeginCreateAccount(User, Password, null);
            var client = new AnalyticsServiceClient("web-analysis");
            // The client must see the account as unconfirmed until the server confirms it.
            Assert.False(client.IsAccountConfirmed(cookie));
            _mService.Server.ConfirmAccount(cookie);
            Assert.True(client.IsAccountConfirmed(cookie));
        }

        public void Dispose()
        {
            AnalyticsServiceAddresses.WebAnalysisServer = _mSavedAddress;
            _mService.Dispose();
        }

        [Fact]
        public void SignsInWithTheRightPasswordOnly()
        {
            var client = new AnalyticsServiceClient("web-analysis");

            // A wrong password gives null and leaves LoginToken unset.
            Assert.Null(client.Logon(User, "wrong-horse"));
            Assert.Null(client.LoginToken);

            string token = client.Logon(User, Password);
            Assert.NotNull(token);
            Assert.Equal(token, client.LoginToken);
            Assert.Equal(User, client.UserName);
        }

        // A website the account made a report of has no time paid for it: the editor's check
        // (SelectedTeldedorFeed.DaysLeft <= 0) asks for TELDEDOR-Time.
        [Fact]
        public void AWebsiteWithoutPaidTimeHasNoDaysLeft()
        {
            var client = new AnalyticsServiceClient("web-analysis");
            client.Logon(User, Password);
            // A new account has no feeds until usage is reported.
            Assert.Empty(client.Feeds);

            client.ReportUsage("UA-12345-1", ReportType.Pdf, TimeSpan.FromSeconds(12));
            // AccountData shows the reported website only after this refresh.
            client.RefreshAccountData();

            TeldedorAccountFeedEntry feed = client.AccountData.GetEntries().Single();
            Assert.Equal("UA-12345-1", feed.Name);
            Assert.True(feed.DaysLeft <= 0);
            Assert.Equal(feed.Name, client.Feeds.Single().Name);
            Assert.Empty(client.Rewards);
        }

        // Remote Reporting: a request filed for a report comes back to the program that processes
        // that report (AnalyticsEditor.ProcessRequests), once; and not without signing in.
        [Fact]
        public void AReportRequestIsDownloadedBackOnce()
        {
            var client = new AnalyticsServiceClient("web-analysis");
            var request = new ReportRequestFile();
            request.ReportRequestID = "request-1";
            request.TeldedorAccountName = User;
            request.ReportName = "Weekly";
            request.ReportType = ReportType.PowerPoint;
            request.ReportRecipients = new StringList("boss@example.org");
            // Uploading before signing in is refused with a FaultException.
            Assert.Throws<FaultException>(() => client.UploadRequest(request));

            client.Logon(User, Password);
            client.UploadRequest(request);

            var pending = new ReportPendingRequestsFile();
            pending.TeldedorAccountName = User;
            pending.ReportName = "Weekly";
            ReportRequestFile back = client.DownloadRequests(pending).EnumerateRequests().Single();
            Assert.Equal("request-1", back.ReportRequestID);
            Assert.Equal("Weekly", back.ReportName);
            Assert.Equal(ReportType.PowerPoint, back.ReportType);
            Assert.Equal(new[] { "boss@example.org" }, back.ReportRecipients.ToArray());

            // A second download is empty, because each request is handed out once.
            Assert.Empty(client.DownloadRequests(pending).EnumerateRequests());
        }
    }
}
