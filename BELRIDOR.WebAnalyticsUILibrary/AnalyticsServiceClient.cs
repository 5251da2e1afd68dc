using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsUILibrary.AnalyticsServerReference;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	/// <summary>
	/// The addresses of the TELDEDOR server's AnalyticsService for the server names the program
	/// gives (AnalyticsEditor.ServerName: "web-analysis", or "localhost" for a local server). The
	/// defaults are the addresses of those servers; the environment variables BELRIDOR_ANALYTICS_SERVER
	/// and BELRIDOR_ANALYTICS_LOCAL_SERVER, or setting the fields, point the client at another server
	/// (for example the stand-in in stubs/AnalyticsServer).
	/// </summary>
	public static class AnalyticsServiceAddresses
	{
		public static string WebAnalysisServer = Setting("BELRIDOR_ANALYTICS_SERVER", "https://www.reportservice.example/analyticsservice/AnalyticsService.asmx");

		public static string LocalServer = Setting("BELRIDOR_ANALYTICS_LOCAL_SERVER", "http://localhost/analyticsservice/AnalyticsService.asmx");

		static string Setting(string name, string defaultAddress)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? defaultAddress : value;
		}
	}

	/// <summary>
	/// The client of the TELDEDOR server's AnalyticsService (contract AnalyticsServiceSoap): the
	/// TELDEDOR account (sign-in, set-up, password), its time per website and time notes, usage
	/// logging, and Remote Reporting (report definitions, requests, published reports).
	/// </summary>
	public class AnalyticsServiceClient
	{
		readonly string _mEndPoint;
		AnalyticsServiceSoap _mChannel;

		public AnalyticsServiceClient(string serverName)
		{
			if (serverName.EqualsIgnoreCase("web-analysis"))
			{
				_mEndPoint = AnalyticsServiceAddresses.WebAnalysisServer;
			}
			else if (serverName.EqualsIgnoreCase("localhost"))
			{
				_mEndPoint = AnalyticsServiceAddresses.LocalServer;
			}
			else
			{
				_mEndPoint = serverName;
			}
			Feeds = new List<TeldedorAccountFeedEntry>();
			Rewards = new List<TeldedorAccountRewardEntry>();
		}

		/// <summary>The session token of the signed-in account (null: signed off).</summary>
		public string LoginToken { get; set; }

		/// <summary>The account name (an e-mail address).</summary>
		public string UserName { get; set; }

		/// <summary>The account as last fetched (RefreshAccountData).</summary>
		public TeldedorAccountFile AccountData { get; private set; }

		/// <summary>The websites of the account and until when their time is paid.</summary>
		public List<TeldedorAccountFeedEntry> Feeds { get; private set; }

		/// <summary>The time notes of the account not deposited yet.</summary>
		public List<TeldedorAccountRewardEntry> Rewards { get; private set; }

		AnalyticsServiceSoap Channel
		{
			get
			{
				if (_mChannel == null)
				{
					BasicHttpBinding binding = new BasicHttpBinding(_mEndPoint.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
					binding.Name = "AnalyticsServiceSoap";
					binding.MaxReceivedMessageSize = int.MaxValue;
					binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
					_mChannel = new ChannelFactory<AnalyticsServiceSoap>(binding, new EndpointAddress(_mEndPoint)).CreateChannel();
				}
				return _mChannel;
			}
		}

		/// <summary>Has the server set up and check its database; returns what it found.</summary>
		public string TestDatabase()
		{
			return Channel.TestDatabase(new TestDatabaseRequest(new TestDatabaseRequestBody())).Body.TestDatabaseResult;
		}

		/// <summary>Signs in; returns the session token, or null when the name or password is wrong.</summary>
		public string Logon(string username, string password)
		{
			string token = Channel.Logon(new LogonRequest(new LogonRequestBody(username, password))).Body.LogonResult;
			if (token != null)
			{
				LoginToken = token;
				UserName = username;
				RefreshAccountData();
			}
			return token;
		}

		/// <summary>Sets up an account to be confirmed by e-mail; returns the cookie of the confirmation, or null when the name is taken.</summary>
		public string BeginCreateAccount(string username, string password, string referrer)
		{
			return Channel.BeginCreateAccount(new BeginCreateAccountRequest(new BeginCreateAccountRequestBody(username, password, referrer))).Body.BeginCreateAccountResult;
		}

		public bool IsAccountConfirmed(string cookie)
		{
			return Channel.IsAccountConfirmed(new IsAccountConfirmedRequest(new IsAccountConfirmedRequestBody(cookie))).Body.IsAccountConfirmedResult;
		}

		/// <summary>Has the server e-mail the account its password.</summary>
		public void SendPassword(string username)
		{
			Channel.SendPassword(new SendPasswordRequest(new SendPasswordRequestBody(username)));
		}

		/// <summary>Changes the password of the account UserName; false when the old password is wrong.</summary>
		public bool ChangePassword(string oldPassword, string newPassword)
		{
			return Channel.ChangePassword(new ChangePasswordRequest(new ChangePasswordRequestBody(UserName, oldPassword, newPassword))).Body.ChangePasswordResult;
		}

		/// <summary>Fetches the account's websites and time notes.</summary>
		public void RefreshAccountData()
		{
			string xml = Channel.GetAccountData(new GetAccountDataRequest(new GetAccountDataRequestBody(LoginToken))).Body.GetAccountDataResult;
			TeldedorAccountFile data = new TeldedorAccountFile();
			data.Load(xml);
			AccountData = data;
			Feeds = data.GetEntries().ToList();
			Rewards = data.GetRewards().ToList();
		}

		/// <summary>Whether the note is one the server issued and that is not used yet.</summary>
		public bool CheckValidBanknote(TeldedorCash cash)
		{
			return Channel.CheckValidBanknote(new CheckValidBanknoteRequest(new CheckValidBanknoteRequestBody(LoginToken, cash.ToString()))).Body.CheckValidBanknoteResult;
		}

		/// <summary>Pays the time of the note for the website feed.</summary>
		public bool Deposit(string feed, TeldedorCash cash)
		{
			return Channel.Deposit(new DepositRequest(new DepositRequestBody(LoginToken, feed, cash.ToString()))).Body.DepositResult;
		}

		/// <summary>Logs that a report of the website feed was generated and how long it took.</summary>
		public void ReportUsage(string feed, ReportType type, TimeSpan composeTime)
		{
			Channel.ReportUsage(new ReportUsageRequest(new ReportUsageRequestBody(LoginToken, feed, type.ToString(), composeTime.TotalSeconds)));
		}

		/// <summary>Publishes a generated report (the request with its ReportData) to its recipients.</summary>
		public void PublishReport(ReportRequestFile report)
		{
			Channel.PublishReport(new PublishReportRequest(new PublishReportRequestBody(LoginToken, report.SaveToString())));
		}

		/// <summary>Publishes the definition (recipients, admins) of a report that takes Remote Reporting requests.</summary>
		public void PublishReportDefinition(ReportPendingRequestsFile definition)
		{
			Channel.PublishReportDefinition(new PublishReportDefinitionRequest(new PublishReportDefinitionRequestBody(LoginToken, definition.SaveToString())));
		}

		/// <summary>Files a Remote Reporting request for a report.</summary>
		public void UploadRequest(ReportRequestFile request)
		{
			Channel.UploadRequest(new UploadRequestRequest(new UploadRequestRequestBody(LoginToken, request.SaveToString())));
		}

		/// <summary>The pending Remote Reporting requests for the report the file names.</summary>
		public ReportPendingRequestsFile DownloadRequests(ReportPendingRequestsFile file)
		{
			string xml = Channel.DownloadRequests(new DownloadRequestsRequest(new DownloadRequestsRequestBody(LoginToken, file.SaveToString()))).Body.DownloadRequestsResult;
			ReportPendingRequestsFile requests = new ReportPendingRequestsFile();
			requests.Load(xml);
			return requests;
		}
	}
}
