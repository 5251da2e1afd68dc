// Stand-in for: the TELDEDOR server's own library (BELRIDOR.WebAnalyticsServerLibrary), whose
// AnalyticsServer keeps, in the server's database, the TELDEDOR accounts and their sign-ins, the
// websites (feeds) each account has bought analysis time for and until when, the time notes the
// shop issues, the Remote Reporting requests, report definitions and published reports; and which
// the AnalyticsService web service (AnalyticsServiceStandIn) answers from. InstallDatabase sets up
// that database (the TELDEDOR debug menu's "Install Local Database").
// Not the product's server: its database is one XML file (or memory only), it sends no e-mail (the
// mails it would send go to its outbox, the database's Outbox; the sign-up mail's link to the service
// confirms the account when opened) and it is the billing side only as far as this: a website
// has no days left until time is paid for it with a note the shop issued, deposited to that
// website; the stand-in's shop issues none, so no time is ever paid for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace BELRIDOR.WebAnalyticsServerLibrary
{
	public class AnalyticsServer : IDisposable
	{
		readonly XDocument _mDatabase;
		readonly string _mDatabaseFile;

		/// <summary>The folder of the local server's database (the debug menu's "Install Local Database").</summary>
		public static string DefaultFolder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELDEDOR", "AnalyticsServer"); }
		}

		/// <summary>The local server, its database in DefaultFolder.</summary>
		public AnalyticsServer() : this(DefaultFolder)
		{
		}

		/// <summary>A server whose database is the file AnalyticsServer.xml in folder (null: memory only).</summary>
		public AnalyticsServer(string folder)
		{
			if (folder != null)
			{
				_mDatabaseFile = Path.Combine(folder, "AnalyticsServer.xml");
				if (File.Exists(_mDatabaseFile))
				{
					_mDatabase = XDocument.Load(_mDatabaseFile);
					return;
				}
			}
			_mDatabase = new XDocument(new XElement("AnalyticsServerDatabase"));
		}

		public void Dispose()
		{
		}

		/// <summary>Creates the database with its tables where they are missing.</summary>
		public void InstallDatabase()
		{
			lock (_mDatabase)
			{
				foreach (string table in new[] { "Accounts", "Notes", "Sessions", "Requests", "Definitions", "Reports", "Usage", "Outbox" })
					Table(table);
				if (_mDatabaseFile != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(_mDatabaseFile));
					_mDatabase.Save(_mDatabaseFile);
				}
			}
		}

		XElement Table(string name)
		{
			XElement t = _mDatabase.Root.Element(name);
			if (t == null)
			{
				t = new XElement(name);
				_mDatabase.Root.Add(t);
			}
			return t;
		}

		void Save()
		{
			if (_mDatabaseFile != null && File.Exists(_mDatabaseFile))
				_mDatabase.Save(_mDatabaseFile);
		}

		static string Text(XElement e, string attribute)
		{
			XAttribute a = e.Attribute(attribute);
			return a == null ? null : a.Value;
		}

		static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		XElement FindAccount(string userName)
		{
			return Table("Accounts").Elements("Account").FirstOrDefault(p => Same(Text(p, "UserName"), userName));
		}

		/// <summary>The account a session token belongs to; fails when the token is no session's.</summary>
		XElement SignedIn(string token)
		{
			XElement session = Table("Sessions").Elements("Session").FirstOrDefault(p => Text(p, "Token") == token);
			XElement account = session == null ? null : FindAccount(Text(session, "UserName"));
			if (account == null)
				throw new InvalidOperationException("Not signed in: sign in to your TELDEDOR account first.");
			return account;
		}

		public string HelloWorld()
		{
			return "Hello World";
		}

		/// <summary>Sets up the database's tables where they are missing and tells what they hold.</summary>
		public string TestDatabase()
		{
			InstallDatabase();
			lock (_mDatabase)
				return string.Format(CultureInfo.InvariantCulture, "Database OK: {0} accounts, {1} sessions, {2} pending requests, {3} published reports",
					Table("Accounts").Elements().Count(), Table("Sessions").Elements().Count(),
					Table("Requests").Elements().Count(), Table("Reports").Elements().Count());
		}

		// ---------------- accounts

		/// <summary>
		/// Sets up an account for userName (an e-mail address) that can be used once the address is
		/// confirmed; returns the cookie of the confirmation, or null when the name is taken.
		/// </summary>
		public string BeginCreateAccount(string userName, string password, string referrer)
		{
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
				throw new ArgumentException("An account needs a user name and a password.");
			lock (_mDatabase)
			{
				if (FindAccount(userName) != null)
					return null;
				string cookie = Guid.NewGuid().ToString("N");
				Table("Accounts").Add(new XElement("Account",
					new XAttribute("UserName", userName), new XAttribute("Password", password),
					new XAttribute("Referrer", referrer ?? ""), new XAttribute("Cookie", cookie), new XAttribute("Confirmed", false),
					new XElement("Feeds"), new XElement("Rewards")));
				Mail(userName, "Confirm your TELDEDOR account", "Open this link to confirm your account: " + ConfirmAddress + "?cookie=" + cookie);
				Save();
				return cookie;
			}
		}

		/// <summary>The address of the confirmation link in the e-mail BeginCreateAccount sends (the service's, once started).</summary>
		public string ConfirmAddress { get; set; }

		/// <summary>The confirmation link of the e-mail BeginCreateAccount sends.</summary>
		public bool ConfirmAccount(string cookie)
		{
			lock (_mDatabase)
			{
				XElement account = Table("Accounts").Elements("Account").FirstOrDefault(p => Text(p, "Cookie") == cookie);
				if (account == null)
					return false;
				account.SetAttributeValue("Confirmed", true);
				Save();
				return true;
			}
		}

		public bool IsAccountConfirmed(string cookie)
		{
			lock (_mDatabase)
			{
				XElement account = Table("Accounts").Elements("Account").FirstOrDefault(p => Text(p, "Cookie") == cookie);
				return account != null && Text(account, "Confirmed") == "true";
			}
		}

		public bool SendPassword(string userName)
		{
			lock (_mDatabase)
			{
				XElement account = FindAccount(userName);
				if (account == null)
					return false;
				Mail(Text(account, "UserName"), "Your TELDEDOR password", "Password: " + Text(account, "Password"));
				Save();
				return true;
			}
		}

		public bool ChangePassword(string userName, string oldPassword, string newPassword)
		{
			lock (_mDatabase)
			{
				XElement account = FindAccount(userName);
				if (account == null || Text(account, "Password") != oldPassword || string.IsNullOrEmpty(newPassword))
					return false;
				account.SetAttributeValue("Password", newPassword);
				Save();
				return true;
			}
		}

		/// <summary>Signs in to a confirmed account; returns the session token, or null for a wrong name or password.</summary>
		public string Logon(string userName, string password)
		{
			lock (_mDatabase)
			{
				XElement account = FindAccount(userName);
				if (account == null || Text(account, "Password") != password || Text(account, "Confirmed") != "true")
					return null;
				string token = Guid.NewGuid().ToString("N");
				Table("Sessions").Add(new XElement("Session", new XAttribute("Token", token), new XAttribute("UserName", Text(account, "UserName"))));
				Save();
				return token;
			}
		}

		public bool Logout(string token)
		{
			lock (_mDatabase)
			{
				XElement session = Table("Sessions").Elements("Session").FirstOrDefault(p => Text(p, "Token") == token);
				if (session == null)
					return false;
				session.Remove();
				Save();
				return true;
			}
		}

		/// <summary>The account as a TeldedorAccount document: its websites (Feeds, with their expiry dates) and its time notes (Rewards).</summary>
		public string GetAccountData(string token)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				return new XElement("TeldedorAccount",
					new XElement("UserName", Text(account, "UserName")),
					new XElement("EMail", Text(account, "UserName")),
					new XElement(account.Element("Feeds")),
					new XElement(account.Element("Rewards"))).ToString();
			}
		}

		// ---------------- billing

		XElement UnusedNote(string note)
		{
			return Table("Notes").Elements("Note").FirstOrDefault(p => Text(p, "Key") == (note ?? "").Trim() && Text(p, "Used") == "false");
		}

		public bool CheckValidBanknote(string token, string banknote)
		{
			lock (_mDatabase)
			{
				SignedIn(token);
				return UnusedNote(banknote) != null;
			}
		}

		/// <summary>Adds the days of an unused note to the website feed of the account (from today if its time had run out).</summary>
		public bool Deposit(string token, string feed, string banknote)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				XElement note = UnusedNote(banknote);
				if (note == null || string.IsNullOrEmpty(feed))
					return false;
				XElement f = Feed(account, feed);
				DateTime expires = XmlConvert.ToDateTime(f.Element("ExpirationDate").Value, XmlDateTimeSerializationMode.Unspecified);
				if (expires < DateTime.Today)
					expires = DateTime.Today;
				f.SetElementValue("ExpirationDate", expires.AddDays(int.Parse(Text(note, "Days"), CultureInfo.InvariantCulture)));
				note.SetAttributeValue("Used", true);
				XElement reward = account.Element("Rewards").Elements("Reward").FirstOrDefault(p => (string)p.Element("RewardNote") == Text(note, "Key"));
				if (reward != null)
					reward.Remove();
				Save();
				return true;
			}
		}

		/// <summary>The account's entry for a website, set up (with no days) when the website is first named.</summary>
		static XElement Feed(XElement account, string feed)
		{
			XElement f = account.Element("Feeds").Elements("Feed").FirstOrDefault(p => (string)p.Element("Name") == feed);
			if (f == null)
			{
				f = new XElement("Feed", new XElement("Name", feed), new XElement("ExpirationDate", DateTime.Today));
				account.Element("Feeds").Add(f);
			}
			return f;
		}

		/// <summary>Logs that a report of the website feed was made (and enters the website in the account).</summary>
		public bool ReportUsage(string token, string feed, string reportType, double seconds)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				Feed(account, feed);
				Table("Usage").Add(new XElement("Use", new XAttribute("UserName", Text(account, "UserName")), new XAttribute("Feed", feed),
					new XAttribute("ReportType", reportType ?? ""), new XAttribute("Seconds", seconds), new XAttribute("Date", DateTime.Now)));
				Save();
				return true;
			}
		}

		// ---------------- remote reporting

		static XElement Parse(string xml)
		{
			if (string.IsNullOrEmpty(xml))
				throw new ArgumentException("No document was sent.");
			return XElement.Parse(xml);
		}

		/// <summary>Files a ReportRequest (a request for a report of a report definition) for the account's desktop program to process.</summary>
		public bool UploadRequest(string token, string xml)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				XElement request = Parse(xml);
				request.SetElementValue("RequestStatus", "Uploaded");
				Table("Requests").Add(new XElement("Request", new XAttribute("UserName", Text(account, "UserName")),
					new XAttribute("ReportName", (string)request.Element("ReportName") ?? ""), request));
				Save();
				return true;
			}
		}

		/// <summary>
		/// Hands the account's pending requests for the report a ReportPendingRequestsFile names to
		/// the program, in a copy of that file, and takes them off the pending list.
		/// </summary>
		public string DownloadRequests(string token, string xml)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				XElement file = Parse(xml);
				string reportName = (string)file.Element("ReportName") ?? "";
				foreach (XElement r in Table("Requests").Elements("Request")
					.Where(p => Same(Text(p, "UserName"), Text(account, "UserName")) && Same(Text(p, "ReportName"), reportName)).ToList())
				{
					XElement request = r.Elements().First();
					request.SetElementValue("RequestStatus", "Downloaded");
					file.Add(new XElement(request));
					r.Remove();
				}
				Save();
				return file.ToString();
			}
		}

		/// <summary>Keeps the report definition (ReportPendingRequestsFile) of an account's report: its recipients and admins.</summary>
		public bool PublishReportDefinition(string token, string xml)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				XElement definition = Parse(xml);
				string reportName = (string)definition.Element("ReportName") ?? "";
				foreach (XElement d in Table("Definitions").Elements("Definition")
					.Where(p => Same(Text(p, "UserName"), Text(account, "UserName")) && Same(Text(p, "ReportName"), reportName)).ToList())
					d.Remove();
				Table("Definitions").Add(new XElement("Definition", new XAttribute("UserName", Text(account, "UserName")),
					new XAttribute("ReportName", reportName), definition));
				Save();
				return true;
			}
		}

		/// <summary>Publishes a generated report (a ReportRequest with its ReportData): keeps it and mails it to its recipients.</summary>
		public bool PublishReport(string token, string xml)
		{
			lock (_mDatabase)
			{
				XElement account = SignedIn(token);
				XElement report = Parse(xml);
				if (string.IsNullOrEmpty((string)report.Element("ReportData")))
					throw new ArgumentException("The report holds no data.");
				report.SetElementValue("RequestStatus", "Done");
				Table("Reports").Add(new XElement("Report", new XAttribute("UserName", Text(account, "UserName")), report));
				string subject = (string)report.Element("ReportMessageSubject");
				if (string.IsNullOrEmpty(subject))
					subject = "TELDEDOR report: " + (string)report.Element("ReportName");
				string recipients = (string)report.Element("ReportRecipients") ?? "";
				foreach (string to in recipients.Split(new[] { '\n', '\r', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
					Mail(to.Trim(), subject, (string)report.Element("ReportMessageBody") ?? "");
				Save();
				return true;
			}
		}

		void Mail(string to, string subject, string body)
		{
			Table("Outbox").Add(new XElement("Mail", new XAttribute("To", to), new XAttribute("Subject", subject), body));
		}
	}
}
