// Stand-in for: the TELDEDOR server's "AnalyticsService" ASMX web service (contract
// AnalyticsServiceSoap, namespace http://analyticsserver.example), which the TELDEDOR program's
// AnalyticsServiceClient calls for its account (sign-in, account set-up, password), its paid time
// per website, Remote Reporting requests and published reports. It answers the SOAP 1.1 calls from
// an AnalyticsServer (see AnalyticsServer.cs for what that stand-in keeps and what it does not do).
using System;
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using BELRIDOR.Stubs.Servers;

namespace BELRIDOR.WebAnalyticsServerLibrary
{
	public class AnalyticsServiceStandIn : SoapStandIn
	{
		public AnalyticsServiceStandIn() : this(new AnalyticsServer((string)null))
		{
		}

		public AnalyticsServiceStandIn(AnalyticsServer server)
		{
			Server = server;
		}

		/// <summary>The server (accounts, time, requests, reports) the service answers from.</summary>
		public AnalyticsServer Server { get; private set; }

		public override string ServicePath { get { return "analyticsservice/AnalyticsService.asmx"; } }

		/// <summary>The service's address; the confirmation link of the server's mail is below it.</summary>
		protected override string AddressBelow(string root)
		{
			string address = base.AddressBelow(root);
			Server.ConfirmAddress = address + "/ConfirmAccount";
			return address;
		}

		/// <summary>Opening the mail's link (an HTTP GET of ConfirmAccount?cookie=...) confirms the account; the rest is SOAP.</summary>
		protected override void Handle(HttpListenerContext context)
		{
			if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.EndsWith("/ConfirmAccount"))
				Write(context.Response, 200, "text/plain", Server.ConfirmAccount(context.Request.QueryString["cookie"])
					? "Your TELDEDOR account is confirmed." : "No account waits for this confirmation.");
			else
				base.Handle(context);
		}

		protected override XElement Answer(XElement op)
		{
			string token = Parameter(op, "token");
			switch (op.Name.LocalName)
			{
				case "HelloWorld":
					return Result(op, Server.HelloWorld());
				case "TestDatabase":
					return Result(op, Server.TestDatabase());
				case "BeginCreateAccount":
					return Result(op, Server.BeginCreateAccount(Parameter(op, "userName"), Parameter(op, "password"), Parameter(op, "referrer")));
				case "ConfirmAccount":
					return Result(op, Server.ConfirmAccount(Parameter(op, "cookie")));
				case "IsAccountConfirmed":
					return Result(op, Server.IsAccountConfirmed(Parameter(op, "cookie")));
				case "SendPassword":
					return Result(op, Server.SendPassword(Parameter(op, "userName")));
				case "ChangePassword":
					return Result(op, Server.ChangePassword(Parameter(op, "userName"), Parameter(op, "oldPassword"), Parameter(op, "newPassword")));
				case "Logon":
					return Result(op, Server.Logon(Parameter(op, "userName"), Parameter(op, "password")));
				case "Logout":
					return Result(op, Server.Logout(token));
				case "GetAccountData":
					return Result(op, Server.GetAccountData(token));
				case "CheckValidBanknote":
					return Result(op, Server.CheckValidBanknote(token, Parameter(op, "banknote")));
				case "Deposit":
					return Result(op, Server.Deposit(token, Parameter(op, "feed"), Parameter(op, "banknote")));
				case "ReportUsage":
					return Result(op, Server.ReportUsage(token, Parameter(op, "feed"), Parameter(op, "reportType"),
						double.Parse(Parameter(op, "seconds") ?? "0", CultureInfo.InvariantCulture)));
				case "UploadRequest":
					return Result(op, Server.UploadRequest(token, Parameter(op, "xml")));
				case "DownloadRequests":
					return Result(op, Server.DownloadRequests(token, Parameter(op, "xml")));
				case "PublishReportDefinition":
					return Result(op, Server.PublishReportDefinition(token, Parameter(op, "xml")));
				case "PublishReport":
					return Result(op, Server.PublishReport(token, Parameter(op, "xml")));
			}
			return null;
		}
	}
}
