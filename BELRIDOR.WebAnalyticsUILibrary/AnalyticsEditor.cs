/*
 * Runs a web-analytics report editor. It signs in to a data provider and to a Teldedor account,
 * generates reports on demand, and sends reports both for remote requests and on a schedule. Two
 * dispatcher timers drive the background work. OnDemandTimer starts once a URL is known and polls
 * every 10 seconds for pending remote requests. SchedulerTimer starts after open and checks every
 * 15 minutes whether a dated tag file for today still has to be produced. Both paths first check
 * login state, saved-file state and purchased time. They then build a composer through
 * CreateComposer, base64-encode the output file and hand it to OnDemandClient.PublishReport.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System.Net;
using System.Windows.Threading;
using BELRIDOR.WebAnalyticsServerLibrary;
using System.IO;
using System.Media;
using System.Diagnostics;
using System.Text;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public abstract partial class AnalyticsEditor: Editor
	{

		/// <summary>
		/// Host name the constructor passes to AnalyticsServiceClient when it creates
		/// OnDemandClient. Because it is static, a change here affects only editors constructed
		/// afterwards.
		/// </summary>
		public static string ServerName = "web-analysis";

		/// <summary>
		/// The worker downloading pending requests while a pass is running. It is null when idle,
		/// and ProcessRequests returns early while it is set, so passes do not overlap.
		/// </summary>
		private System.ComponentModel.BackgroundWorker RequestWorker { get; set; }
		private System.Windows.Threading.DispatcherTimer OnDemandTimer { get; set; }
		/// <summary>
		/// Cleared at the start of every ProcessRequests pass and set again only when a pass clears
		/// every gate and launches a worker. ConfirmCanClose reads it to decide which warning to
		/// show.
		/// </summary>
		private bool ProcessingRequests { get; set; }

		public AnalyticsServiceClient OnDemandClient { get; set; }

		/// <summary>
		/// Returns true when the chosen host resolves through DNS, or when no host applies.
		/// provider=true checks the current provider's server and provider=false checks the
		/// analysis service server. A provider with no case in the switch leaves netName null, so
		/// the check is skipped and the method returns true. OmnitureSiteCatalyst throws
		/// NotSupportedException instead.
		/// </summary>
		protected bool CheckNetwork(bool provider,bool prompt)
		{
			string netName = null;
			if (provider)
			{
				switch (AnalyticsFile.Provider)
				{
					case Provider.GoogleAnalytics:
						netName = new Uri(GoogleAnalyticsAddresses.GoogleServer).Host;
						break;
					case Provider.OmnitureSiteCatalyst:
						throw new NotSupportedException();
				}
			}
			else
			{
				netName = new Uri(AnalyticsServiceAddresses.WebAnalysisServer).Host;
			}
			if (netName==null)
			{
				return true;	// don't care, return
			}
			// Any exception from the lookup leaves ih null, which counts as offline rather than
			// propagating the error.
			IPHostEntry ih = null;
			try
			{
				ih = Dns.GetHostByName(netName);
			}
			catch (Exception)
			{
				// offline
			}
			if (ih==null)
			{
				// prompt=false lets auto-login paths fail silently. The caller still receives
				// false either way.
				if (prompt)
				{
					UM.Format("You seem to be disconnected from the Internet (could not connect to {0}).\n\nYou are now offline and can only use demo data or already downloaded data.", netName);
					UM.ConfirmOK();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Stored in the shared persistent settings, so the switch holds across every editor
		/// instance and across restarts. When true, GetNextScheduleTag returns null and
		/// GetSchedulerMessage reports it when asked to check the global flag.
		/// </summary>
		public static bool DisableReportScheduler
		{
			get 
			{
				return PersistentSettings.Shared.GetBool("DisableReportScheduler", false);
			}
			set
			{
				PersistentSettings.Shared.Set("DisableReportScheduler", value);
			}
		}

		/// <summary>
		/// Persisted global switch. When true, ProcessRequests stops at its third gate and shows
		/// that the switch is on.
		/// </summary>
		public static bool DisableWebAccess
		{
			get
			{
				return PersistentSettings.Shared.GetBool("DisableWebAccess", false);
			}
			set
			{
				PersistentSettings.Shared.Set("DisableWebAccess", value);
			}
		}


		/// <summary>
		/// Persisted global switch. OnAfterOpened returns right after setting a status when this is
		/// true, so it neither logs in nor creates SchedulerTimer.
		/// </summary>
		public static bool DisableAutoLogin
		{
			get
			{
				return PersistentSettings.Shared.GetBool("DisableAutoLogin", false);
			}
			set
			{
				PersistentSettings.Shared.Set("DisableAutoLogin", value);
			}
		}

		/// <summary>
		/// Persisted global switch. When true, it forces both IsFreeOfCharge and
		/// HasFreeOfChargeUser to false before any other rule is checked.
		/// </summary>
		public static bool DisableFreeOfChargeUsage
		{
			get
			{
				return PersistentSettings.Shared.GetBool("DisableFreeOfChargeUsage", false);
			}
			set
			{
				PersistentSettings.Shared.Set("DisableFreeOfChargeUsage", value);
			}
		}

		/// <summary>
		/// Creates the on-demand polling timer only once per editor. OnPaneClosed stops it and sets
		/// it back to null.
		/// </summary>
		protected override void OnCurrentUrlAvailable()
		{
			base.OnCurrentUrlAvailable();

			if (OnDemandTimer==null)
			{
				OnDemandTimer = new DispatcherTimer();
				int seconds = 10;
				OnDemandTimer.Interval = new TimeSpan(0,0,0,seconds,0);
				OnDemandTimer.Tick += new EventHandler(DispatchTimer_Tick);
				OnDemandTimer.Start();
			}
		}

		/// <summary>
		/// Skips the poll while any modal message is open, so a background pass never starts a
		/// progress dialog on top of a user prompt.
		/// </summary>
		private void DispatchTimer_Tick(object sender, EventArgs e)
		{
			if (UserMessenger.CurrentModalOpenCount>0)
			{
				return;
			}
			ProcessRequests();
		}
	
		/// <summary>
		/// Checks a chain of preconditions and writes the first failing reason to the scheduler
		/// page's on-demand message. In order, it needs a saved file, a provider login, the global
		/// switch off, the file's own switch on and a Teldedor login. It also needs purchased time
		/// that is not used up, unless the editor is free of charge. Only after every check passes
		/// does it download pending requests on a BackgroundWorker and process them back on the UI
		/// thread.
		/// </summary>
		protected void ProcessRequests()
		{
			SchedulerDialogPage page = PageSelector.GetPage<SchedulerDialogPage>();
			ProcessingRequests = false;

			if (CurrentUrl==null||!CurrentUrl.DoesFileExist())
			{
				page.Content._mOnDemandMessage.Text = "Remote Reporting is not available until this report definition is saved to the disk.";
				return;
			}
			if (DataFeed.LoginToken==null)
			{
				page.Content._mOnDemandMessage.Text = "Remote Reporting is not available until you are logged into {0}.".Fmt(AnalyticsFile.Provider);
				return;
			}
			if (DisableWebAccess)
			{
				page.Content._mOnDemandMessage.Text = "The {0} switch is turned on.".Fmt("Disable Remote Reporting".Quote());
				return;
			}
			if (!AnalyticsFile.EnableWebAccess)
			{
				page.Content._mOnDemandMessage.Text = "This report is not enabled for Remote Reporting: The 'Enable Remote Reporting' switch is turned off.";
				return;
			}
			if (OnDemandClient.LoginToken==null)
			{
				if (AnalyticsFile.TeldedorAccountName==null)
				{
					page.Content._mOnDemandMessage.Text = "You need a TELDEDOR account to use this feature.";
				}
				else
				{
					page.Content._mOnDemandMessage.Text = "Remote Reporting is not available until you are logged into your TELDEDOR account.";
				}
				return;
			}
			// SelectedTeldedorFeed is null when there is no selected provider feed, no account
			// data, or no account entry whose name the feed has.
			if (!IsFreeOfCharge && SelectedTeldedorFeed==null)
			{
				page.Content._mOnDemandMessage.Text = "You need to purchase some {0} for the website/feed {1}.".Fmt(TeldedorCash.TimeName, AnalyticsFile.UIWebSiteAddress);
				return;
			}
			// This check runs only after the previous line has ruled out a null
			// SelectedTeldedorFeed for the non-free case. For example, a feed with DaysLeft 0
			// stops here.
			if (!IsFreeOfCharge && SelectedTeldedorFeed.DaysLeft<=0)
			{
				page.Content._mOnDemandMessage.Text = "You need to purchase some more {0} for the website/feed {1}.".Fmt(TeldedorCash.TimeName, AnalyticsFile.UIWebSiteAddress);
				return;
			}

			if (RequestWorker!=null)
			{
				return;
			}

			ProcessingRequests = true;

			if (RequestWorker!=null)
			{
				RequestWorker.Dispose();
				RequestWorker = null;
			}

			// Captured by both delegates below. DoWork fills them on the worker thread and
			// RunWorkerCompleted reads newfile afterwards.
			ReportPendingRequestsFile file = null;
			ReportPendingRequestsFile newfile = null;

			BackgroundWorker bw = new BackgroundWorker();
			RequestWorker = bw;

			// Runs off the UI thread. It builds the query from the file's account, report name,
			// recipients and admins, and asks the service for that report's pending requests.
			RequestWorker.DoWork += delegate (object o,DoWorkEventArgs e)
			{
				ProcessingRequests = true;

				file = new ReportPendingRequestsFile();
				file.TeldedorAccountName = AnalyticsFile.TeldedorAccountName;
				file.ReportName = CurrentUrl.NameWithoutExtension;
				file.ReportRecipients = AnalyticsFile.ReportRecipients;
				file.ReportAdmins = AnalyticsFile.ReportAdmins;

				newfile = OnDemandClient.DownloadRequests(file);
			};

			// Raised after DoWork ends. If DoWork threw, BackgroundWorker stores the error in the
			// event args and newfile stays null, so the method returns below without processing
			// anything.
			RequestWorker.RunWorkerCompleted += delegate (object o,RunWorkerCompletedEventArgs e)
			{
				page.Content._mOnDemandMessage.Text = "";

				// Remove task reference
				if (this.RequestWorker==bw)
				{
					RequestWorker = null;
				}

				// Dispose of background worker
				bw.Dispose();

				// The editor may have been closed while the download ran. In that case the result
				// is dropped instead of opening a dialog for a closed pane.
				if (IsClosed)
				{
					return;
				}

				if (newfile==null)
				{
					return;
				}

				// Opens the progress dialog only when at least one request came back. An empty
				// result just leaves the message cleared.
				if (newfile.EnumerateRequests().FirstOrDefault()!=null)
				{
					page.Content._mOnDemandMessage.Text = "Processing pending Remote Reporting request(s)".Ellipses();

					PageSelector.SelectedPage = page;
					page.Content._mLog.Clear();

					// Generate
					GenericDialog<ThreadProgressDialogPage> dlg = new GenericDialog<ThreadProgressDialogPage>(InitMode.Deferred);
					dlg.Page.AutoClosePostThreadAction = true;
					dlg.Page.ActionCaption = "Processing pending Remote Reporting requests".Ellipses();
					dlg.Page.ActionCaptionBody = "This dialog will automatically close when finished.";
					dlg.Page.ThreadActionName = "Remote Reporting";
					// Runs inside the dialog's thread action. Requests are composed and published
					// one after another in the order they were enumerated, and each shares one
					// ExecContext that writes to the scheduler page's log.
					dlg.Page.ThreadAction = delegate()
					{
						ExecContext exe = new ExecContext(this);
						exe.PresetLog = page.Content._mLog;
						exe.PresetStatusBar = page;
						exe.EnableTracing = true;
						int i = 0;
						foreach (ReportRequestFile r in newfile.EnumerateRequests())
						{
							i++;
							string msg = "Generating {0}".Fmt(r.ReportName).Ellipses();
							exe.SetStatus(msg);
							ProcessRequest(OnDemandClient, r, exe);
						}
					};
					dlg.Run(this);	

					page.Content._mOnDemandMessage.Text = "";
				}
			};
			RequestWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Answers one remote request. It syncs the feed, composes the report unattended to the
		/// file's output URL for the requested type, reads the file back and sends it
		/// base64-encoded under the request's ID. The using block disposes the composer even if
		/// publishing throws.
		/// </summary>
		protected void ProcessRequest(AnalyticsServiceClient client,ReportRequestFile r, ExecContext exe)
		{
			DataFeed feed = DataFeed;
			WebAnalyticsFile afile = AnalyticsFile;
			// Passing true makes sure AnalyticsFile.Feed matches the selected feed before the
			// composer reads the file.
			SyncDataFeed(true);
			ReportType t = r.ReportType;
			IUrl url = AnalyticsFile.GenerateOutputUrl(t).ToUrl();

			exe.LogStandardLine("Processing Remote Reporting request(s)".Ellipses());

			using (IReportComposer cc = CreateComposer(GenerationType.Unattended, exe, t, url, afile, feed))
			{
				cc.ComposeReport();

				byte[] bb = FileSystem.Default.ReadBytes(url);
				string b64 = Convert.ToBase64String(bb);

				ReportRequestFile z = new ReportRequestFile();
				z.ReportRequestID = r.ReportRequestID;
				z.TeldedorAccountName = r.TeldedorAccountName;
				z.ReportName = r.ReportName;
				z.ReportData = b64;
				z.ReportType = t;
				z.ReportRecipients = r.ReportRecipients;
				// Recipients fall back in two steps: first the request's own list, then the report
				// file's list, and if both are empty, the file's Teldedor account name. For
				// example, a request with no recipients on a file with none goes to the account
				// itself.
				if (z.ReportRecipients.Count==0)
				{
					z.ReportRecipients = afile.ReportRecipients;
				}
				if (z.ReportRecipients.Count==0)
				{
					// send a copy to ourself
					z.ReportRecipients.AddUnique(afile.TeldedorAccountName);
				}
				exe.LogStandardLine("Sending report to {0}".Fmt(z.ReportRecipients.ToString(", ")).Ellipses());

				client.PublishReport(z);

				exe.LogStandardLine("Report sent.");

				// Records the composer's ComposeTime under "GenerateOnDemand", keyed by report
				// type.
				ApplicationTracker.Default.TrackCustomEvent("GenerateOnDemand", t.ToString(), cc.ComposeTime);
			}
		}

		/// <summary>
		/// Looks up the user entry whose name matches the hard-coded feed name. It returns null
		/// when no hard-coded feed is set or no entry matches.
		/// </summary>
		public WebAnalyticsLibrary.AccountEntry HardCodedSelectedFeed
		{
			get
			{
				if (WebAnalyticsFile.HardCodedFeed.IsNull())
				{
					return null;
				}
				var ent = DataFeed.UserEntries.Where(p => p.HasName(WebAnalyticsFile.HardCodedFeed)).FirstOrDefault();
				if (ent!=null)
				{
					return ent;
				}
				return null;
			}
		}

		/// <summary>
		/// Decides whether purchased time checks are skipped. DisableFreeOfChargeUsage wins over
		/// everything, then the hard-coded free flag, then HasFreeOfChargeUser.
		/// </summary>
		public bool IsFreeOfCharge
		{
			get
			{
				if (DisableFreeOfChargeUsage)
				{
					return false;	// hack for testing
				}
				if (WebAnalyticsFile.HardCodedFreeOfCharge) 
				{
					return true;
				}
				if (HasFreeOfChargeUser)
				{
					return true;
				}
				return false;				
			}
		}

		/// <summary>
		/// True for two specific UniqueUserAndMachineId values, or when the provider user name or
		/// the Teldedor account name passes IsDeveloper. The developer check is skipped when the
		/// file is already hard-coded free, and DisableFreeOfChargeUsage turns off every route.
		/// </summary>
		public bool HasFreeOfChargeUser
		{
			get
			{
				if (DisableFreeOfChargeUsage)
				{
					return false;	// hack for testing
				}
				if (GlobalVariables.UniqueUserAndMachineId=="187c8852")
				{
					return true;
				}
				if (GlobalVariables.UniqueUserAndMachineId=="1e121e34")
				{
					return true;
				}
				if (AnalyticsFile!=null&&!WebAnalyticsFile.HardCodedFreeOfCharge)
				{
					if (WebAnalyticsFile.IsDeveloper(AnalyticsFile.UserName)
						|| WebAnalyticsFile.IsDeveloper(AnalyticsFile.TeldedorAccountName))
					{
						return true;
					}
				}
				return false;				
			}
		}

		/// <summary>
		/// Unlike HasFreeOfChargeUser, this reads AnalyticsFile without a null check and ignores
		/// DisableFreeOfChargeUsage.
		/// </summary>
		public bool IsDeveloper
		{
			get
			{
				return WebAnalyticsFile.IsDeveloper(AnalyticsFile.TeldedorAccountName)
					|| WebAnalyticsFile.IsDeveloper(AnalyticsFile.UserName);
			}
		}

		/// <summary>
		/// The enable rule parses as a non-empty ComputedUserName, or a login token together with
		/// free-of-charge status, because &amp;&amp; binds tighter than ||.
		/// </summary>
		protected bool OnBatchTestCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
                    (!AnalyticsFile.ComputedUserName.IsNull() || DataFeed.LoginToken!=null&&IsFreeOfCharge);
				return true;
			}

			// false keeps any Feed already stored in the file and fills it only when it is empty.
			SyncDataFeed(false);

			GenericDialogWithCaller<RunBatchTestDialogPage,AnalyticsEditor> dlg = new GenericDialogWithCaller<RunBatchTestDialogPage,AnalyticsEditor>(this);
			dlg.Run(this);	

			return true;
		}

		/// <summary>
		/// Debug command. It downloads a page-path/pageviews table with a fixed page-category regex
		/// filter, dumps it to a file and sends that file to the system.
		/// </summary>
		protected bool OnRegexTestCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(DataFeed.LoginToken!=null);
				return true;
			}

			var file = AnalyticsFile;
			var feed = DataFeed;

			string query = "dimensions=ga:pagePath&metrics=ga:pageviews";

			var builder = file.GetRawQuery(query);
			builder.SetPageCategoryRegexFilter("/en/meetings_news/2009/10/");

			string where = builder.ToString();
			var dt = feed.DownloadDataTable(where,"EVTEST1",null);
			IUrl output = dt.Dump();
			FileSystem.Default.SendFile(null, output);

			return true;
		}

		/// <summary>
		/// Debug command. It publishes a report definition made from the file's account, source
		/// file name, recipients and admins to the analysis service.
		/// </summary>
		protected bool OnUploadDefinitionCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(OnDemandClient.LoginToken!=null);
				return true;
			}

			ReportPendingRequestsFile file = new ReportPendingRequestsFile();
			file.TeldedorAccountName = AnalyticsFile.TeldedorAccountName;
			file.ReportName = AnalyticsFile.SourceUrl.NameWithoutExtension;
			file.ReportRecipients = AnalyticsFile.ReportRecipients;
			file.ReportAdmins = AnalyticsFile.ReportAdmins;

			OnDemandClient.PublishReportDefinition(file);

			return true;
		}

		/// <summary>
		/// Debug command. It uploads one test request with a fresh GUID as its ID, a fixed
		/// recipient and Xaml output for this report, so a later download or process pass has
		/// something to find.
		/// </summary>
		protected bool OnUploadRequestCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(CurrentUrl!=null&&CurrentUrl.DoesFileExist());
				return true;
			}

			ReportRequestFile r = new ReportRequestFile();
			
			r.ReportRequestID = Guid.NewGuid().ToString();
			r.ReportRecipients = new StringList("recipient@reports.example");
			r.ReportType = ReportType.Xaml;
			r.TeldedorAccountName = AnalyticsFile.TeldedorAccountName;
			r.ReportName = AnalyticsFile.SourceUrl.NameWithoutExtension;

            OnDemandClient.UploadRequest(r);

			return true;
		}

		/// <summary>
		/// Debug command. It downloads the pending requests synchronously on the UI thread, saves
		/// them to a temporary text file and opens that file in an editor for inspection.
		/// </summary>
		protected bool OnDownloadRequestsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(CurrentUrl!=null&&CurrentUrl.DoesFileExist());
				return true;
			}

			ReportPendingRequestsFile file = new ReportPendingRequestsFile();
			file.TeldedorAccountName = AnalyticsFile.TeldedorAccountName;
			file.ReportName = AnalyticsFile.SourceUrl.NameWithoutExtension;
			file.ReportRecipients = AnalyticsFile.ReportRecipients;

			ReportPendingRequestsFile newfile = OnDemandClient.DownloadRequests(file);

			IUrl url = FileSystem.Default.GenerateTemporary(AnalyticsFile.ReportName, "txt");
			newfile.Save(url);

			MdiEditor.OpenFile(url, true);

			return true;
		}


		/// <summary>
		/// Debug command that runs the same gated pass as the 10-second timer, without waiting for
		/// a tick.
		/// </summary>
		protected bool OnProcessRequestsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(CurrentUrl!=null&&CurrentUrl.DoesFileExist());
				return true;
			}

			ProcessRequests();

			return true;
		}

		protected bool OnBatchDownloadCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(DataFeed.LoginToken!=null && IsFreeOfCharge);
				return true;
			}

			SyncDataFeed(false);

			GenericDialogWithCaller<BatchDownloadDialogPage,AnalyticsEditor> dlg = new GenericDialogWithCaller<BatchDownloadDialogPage,AnalyticsEditor>(this);
			dlg.Run(this);	

			return true;
		}

		/// <summary>
		/// Copies the file's granularity, provider and date-range and split settings into the
		/// shared persistent settings under fixed keys. CreateXmlFile reads back only the Provider
		/// key of these.
		/// </summary>
		public void PersistSettings()
		{
			PersistentSettings.Shared.Set("Granularity", AnalyticsFile.Granularity);
			PersistentSettings.Shared.Set("Provider", AnalyticsFile.Provider);
			PersistentSettings.Shared.Set("DateRange", AnalyticsFile.DateRange);
			PersistentSettings.Shared.Set("StartDate", AnalyticsFile.StartDate);
			PersistentSettings.Shared.Set("EndDate", AnalyticsFile.EndDate);
			PersistentSettings.Shared.Set("SplitDateRange", AnalyticsFile.SplitDateRange);
			PersistentSettings.Shared.Set("SplitMethod", AnalyticsFile.SplitMethod);
			PersistentSettings.Shared.Set("SplitStartDate", AnalyticsFile.SplitStartDate);
			PersistentSettings.Shared.Set("SplitEndDate", AnalyticsFile.SplitEndDate);
		}

		public DataFeed DataFeed { get; set; }

		/// <summary>
		/// Casts the editor's XmlFile, so an XmlFile of any other type makes this getter throw
		/// InvalidCastException.
		/// </summary>
		public WebAnalyticsFile AnalyticsFile
		{
			get
			{
				return (WebAnalyticsFile)XmlFile;
			}
		}

		/// <summary>
		/// Acts as a toggle. It is enabled only for files not backed by an archive or report sheet,
		/// and shows as checked only for a real token, not the "demo", "archive" or "sheet"
		/// markers. Clicking it sets a marker token for archive or sheet providers, logs off by
		/// clearing an existing token, or otherwise opens the interactive login.
		/// </summary>
		protected bool OnLoginCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					AnalyticsFile.Archive==null
					&&AnalyticsFile.ReportSheet==null
                    && ReportSheet ==null
                    &&(!AnalyticsFile.ComputedUserName.IsNull() || DataFeed.LoginToken!=null);
				cc.IsChecked =
					(DataFeed.LoginToken!=null)
					&&DataFeed.LoginToken!="demo"
					&&DataFeed.LoginToken!="archive"
					&&DataFeed.LoginToken!="sheet";
				return true;
			}

			// Cleared first so a previous sheet login does not leave the feed disabled. The sheet
			// branch below sets it again.
			DataFeed.Disabled = false;
			if (AnalyticsFile.Provider==Provider.LocalArchive)
			{
				DataFeed.LoginToken = "archive";
				return true;
			}
			if (AnalyticsFile.Provider.IsDemoSheet()|| ReportSheet !=null)
			{
				DataFeed.LoginToken ="sheet";
				DataFeed.Disabled = true;
				return true;
			}

			if (DataFeed.LoginToken!=null)
			{
					DataFeed.LoginToken = null;
					return true;
			}

			ProviderLogin(false);
			return true;
		}

		private System.Windows.Threading.DispatcherTimer SchedulerTimer { get; set; }
	
		/// <summary>
		/// Copies connection settings from the file to DataFeed before any branch, so the demo,
		/// archive and offline markers also carry them. It then shows the login dialog, persists
		/// the user name and provider, and refreshes the settings pages. It returns false only when
		/// the domain check fails or the dialog is not confirmed.
		/// </summary>
		private bool ProviderLogin(bool autoLogin)
		{
			DataFeed.UserName = AnalyticsFile.ComputedUserName;
			DataFeed.Provider = AnalyticsFile.Provider;
			DataFeed.EnableCache = AnalyticsFile.CacheTables;
			DataFeed.ChunkSize = AnalyticsFile.ChunkSize;
            DataFeed.NumberOfObservations = AnalyticsFile.NumberOfObservations;

			if (AnalyticsFile.Provider.IsDemoSheet()|| AnalyticsFile.ReportSheet !=null)
			{
				DataFeed.LoginToken = "demo";
				return true;
			}
      
			if (AnalyticsFile.Provider == Provider.LocalArchive || AnalyticsFile.Archive != null)
			{
				DataFeed.LoginToken = "archive";
				return true;
			}

			// A failed DNS lookup still counts as success. The token becomes "offline", so later
			// checks against a null token pass and only demo or downloaded data is usable.
			if (!CheckNetwork(true,true))
			{
				DataFeed.LoginToken = "offline";
				return true;
			}

		  string domain = AnalyticsFile.ComputedUserName.ToEndFrom('@');
		  // When a domain list is set, the domain that ToEndFrom('@') takes from the computed user
		  // name must appear in it, compared without case. Developers are exempt.
		  if (WebAnalyticsFile.HardCodedUserDomains.Count>0&&!WebAnalyticsFile.HardCodedUserDomains.ContainsNoCase(domain)&&!IsDeveloper)
			{
				UM.Format("This EDU edition does not allow accounts from the {0} domain", domain.Paren());
				UM.ReportWarning();
				return false;				
			}

			GenericDialog<LoginDialogPage> dlg = new GenericDialog<LoginDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.DataFeed = DataFeed;

			// For auto-login, the dialog confirms itself as soon as it is first activated, so
			// saved credentials are used without user input.
			if (autoLogin)
			{
				dlg.WindowFirstTimeActivated += delegate(object sender, EventArgs e)
				{
					dlg.CloseWithResult(true);
				};
			}

			bool? ok = dlg.Run(this);	
			if (!ok.IsTrue())
			{
				return false;
			}
			PersistentSettings.Shared.Set("UserName", DataFeed.UserName);
			PersistentSettings.Shared.Set("Provider", DataFeed.Provider);

			OnEditorLoggedOn();

			SyncDataFeed(false);

			return true;
		}

		/// <summary>
		/// Reloads the server settings page from its bag and brings it forward, then reloads the
		/// report settings page. Either page is skipped if the selector does not hold it.
		/// </summary>
		protected virtual void OnEditorLoggedOn()
		{
			ServerSettingsDialogPage page = PageSelector.GetPage<ServerSettingsDialogPage>();
			if (page!=null)
			{
				page.ReloadFromBag();
				PageSelector.SelectedPage = page;
			}

			AppReportSettingsDialogPage page2 = PageSelector.GetPage<AppReportSettingsDialogPage>();
			if (page2!=null)
			{
				page2.ReloadFromBag();
			}
		}

		/// <summary>
		/// Brings the server settings page forward when its input is invalid, so the user sees what
		/// blocks generation.
		/// </summary>
		protected virtual bool OnValidateSettings()
		{
			ServerSettingsDialogPage page = PageSelector.GetPage<ServerSettingsDialogPage>();

			if (page != null && !page.ValidateInput())
			{
			  PageSelector.SelectedPage = page;
			  return false;
			}

			return true;
		}

		/// <summary>
		/// Points AnalyticsFile.Feed at the selected feed whenever one resolves. It then copies the
		/// cache id, provider, cache switch, chunk size, observation count, split feed and read
		/// archive from the file to DataFeed. Every report path calls this before composing, so
		/// DataFeed reflects the file's current settings.
		/// </summary>
		protected void SyncDataFeed(bool setFeed)
		{
			if (SelectedFeed!=null)
			{
				AnalyticsFile.Feed = SelectedFeed.WebPropertyId;

				if (setFeed) 
				{
					AnalyticsFile.Feed = SelectedFeed.WebPropertyId;
				}
				else if (AnalyticsFile.Feed==null)
				{
					AnalyticsFile.Feed = SelectedFeed.WebPropertyId;
				}
			}
			DataFeed.CacheId = AnalyticsFile.CacheId;
			DataFeed.Provider = AnalyticsFile.Provider;
			DataFeed.EnableCache = AnalyticsFile.CacheTables;
			DataFeed.ChunkSize = AnalyticsFile.ChunkSize;
            DataFeed.NumberOfObservations = AnalyticsFile.NumberOfObservations;
            DataFeed.SplitFeed = AnalyticsFile.SplitFeed;
			DataFeed.ReadArchive = AnalyticsFile.Archive;
		}

		/// <summary>
		/// Always enabled. On execute it may sign in to Teldedor and the provider, validate
		/// settings, check the required office application and purchased time, run composition in a
		/// progress dialog, and then offer to open the result. Every early stop sets cc.IsAborted.
		/// </summary>
		protected bool OnGenerateReportCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					true;
				return true;
			}

			if (!IsFreeOfCharge)
			{
				// A non-demo provider with no Teldedor account name stops here. It is aborted even
				// if the user chooses to log in, so the command has to be run again.
				if (!AnalyticsFile.Provider.IsDemo()&&AnalyticsFile.TeldedorAccountName==null)
				{
					UM.Format("You need a TELDEDOR Account to analysis this website, do you want to enter or create an account?");
					if (UM.ConfirmOKCancel())
					{
						TeldedorLogin(false);
					}
					cc.IsAborted = true;
					return true;
				}

				// A second null check follows the login attempt, because a cancelled dialog leaves
				// the token null.
				if (OnDemandClient.LoginToken==null)
				{
					TeldedorLogin(false);
				}
				if (OnDemandClient.LoginToken==null)
				{
					cc.IsAborted = true;
					return true;
				}
			}
		
			if (DataFeed.LoginToken==null)
			{
				ProviderLogin(false);
			}
		
			if (DataFeed.LoginToken==null)
			{
				cc.IsAborted = true;
				return true;
			}

			if (!OnValidateSettings())
			{
				cc.IsAborted = true;
				return true;
			}

			LastTables.Clear();
			AnalyticsFile.LastMessages = null;

			// The file's report type is the default. Xaml and PowerPoint command classes override
			// it, and a ReportType command argument overrides both because it is checked last.
			ReportType t = AnalyticsFile.ReportType;
			if (cc.Command is GenerateReportXamlCommand)
			{
				t = ReportType.Xaml;
			}
			else if (cc.Command is GenerateReportPowerPointCommand)
			{
				t = ReportType.PowerPoint;
			}
			if (cc.Command.Argument is ReportType)
			{
				t = (ReportType)cc.Command.Argument;
			}

			Url url = null;
		
			// Word and PDF output need winword.exe from the registry path. The major version below
			// 12 and the build below 6514 are checked separately, and each lets the user continue
			// with OK. For example, version 14.0.4760 passes the major check but still prompts at
			// the build check.
			if (t==ReportType.Pdf||t==ReportType.Word)
			{
				IUrl w = Registry.GetApplicationPath("winword.exe");
				if (w==null||!w.DoesFileExist())
				{
					UM.Format("You need Microsoft Word to generate MS Word and PDF reports.");
					UM.ConfirmOK();
					cc.IsAborted = true;
					 ApplicationTracker.Default.TrackWarning("MS Word missing");
					return true;					
				}
				FileVersionInfo vi = FileVersionInfo.GetVersionInfo(w.ToFileSystemPath());
				if (vi.FileMajorPart<12)
				{
					UM.Format("You need at least Microsoft Word 2007 to generate MS Word and PDF reports.\nYou are using MS Word {0}.\nClick OK to try anyway.".Fmt(vi.FileMajorPart));
					ApplicationTracker.Default.TrackWarning("Wrong MSWord Major Version: {0}".Fmt(vi.ToString()));
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
				if (vi.FileBuildPart<6514)
				{
					UM.Format("You need at least Microsoft Word 2007 build 6514 to generate MS Word and PDF reports.\nYou are using MS Word build {0}.\nClick OK to try anyway.".Fmt(
						vi.FileBuildPart));
					ApplicationTracker.Default.TrackWarning("Wrong MSWord Build Version: {0}".Fmt(vi.ToString()));
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
			}

			// Same shape as the Word check, with powerpnt.exe and a build threshold of 6500.
			if (t==ReportType.PowerPoint)
			{
				IUrl w = Registry.GetApplicationPath("powerpnt.exe");
				if (w==null||!w.DoesFileExist())
				{
					UM.Format("You need Microsoft PowerPoint to generate PowerPoint reports.");
					UM.ConfirmOK();
					cc.IsAborted = true;
					 ApplicationTracker.Default.TrackWarning("Missing MS PowerPoint");
					return true;
				}
				FileVersionInfo vi = FileVersionInfo.GetVersionInfo(w.ToFileSystemPath());
				if (vi.FileMajorPart<12)
				{
					UM.Format("You need at least Microsoft PowerPoint 2007 to generate PowerPoint reports.\nYou are using PowerPoint {0}.\nClick OK to try anyway.".Fmt(vi.FileMajorPart));
					ApplicationTracker.Default.TrackWarning("Wrong PowerPoint Major Version: {0}".Fmt(vi.ToString()));
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
				if (vi.FileBuildPart<6500)
				{
					UM.Format("You need at least Microsoft PowerPoint 2007 build 6500 to generate PowerPoint reports.\nYou are using PowerPoint build {0}.\nClick OK to try anyway.".Fmt(
						vi.FileBuildPart));
					ApplicationTracker.Default.TrackWarning("PowerPoint Build Version");
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
			}

			// Same shape again, with excel.exe and a build threshold of 6500.
			if (t==ReportType.Spreadsheet)
			{
				IUrl w = Registry.GetApplicationPath("excel.exe");
				if (w==null||!w.DoesFileExist())
				{
					UM.Format("You need Microsoft Excel to generate spreadsheet reports.");
					UM.ConfirmOK();
					cc.IsAborted = true;
					 ApplicationTracker.Default.TrackWarning("Missing MS Excel");
					return true;
				}
				FileVersionInfo vi = FileVersionInfo.GetVersionInfo(w.ToFileSystemPath());
				if (vi.FileMajorPart<12)
				{
					UM.Format("You need at least Microsoft Excel 2007 to generate spreadsheet reports.\nYou are using Excel {0}.\nClick OK to try anyway.".Fmt(vi.FileMajorPart));
					ApplicationTracker.Default.TrackWarning("Wrong Excel Major Version: {0}".Fmt(vi.ToString()));
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
				if (vi.FileBuildPart<6500)
				{
					UM.Format("You need at least Microsoft Excel 2007 build 6500 to generate spreadsheet reports.\nYou are using Excel build {0}.\nClick OK to try anyway.".Fmt(
						vi.FileBuildPart));
					ApplicationTracker.Default.TrackWarning("Wrong Excel Build Version: {0}".Fmt(vi.ToString()));
					if (!UM.ConfirmOKCancel())
					{
						cc.IsAborted = true;
						return true;					
					}
				}
			}
			
			// Synced with true before the purchase check, because SelectedTeldedorFeed resolves
			// through SelectedFeed and the file's Feed.
			SyncDataFeed(true);
			if (!IsFreeOfCharge&&!AnalyticsFile.Provider.IsDemo())
			{
				if (SelectedTeldedorFeed==null)
				{
					// If the user agrees, the purchase command runs. Generation is aborted either
					// way and must be started again after buying.
					UM.Format("You need to buy some TeldedorTime™ to analyze this website {0}.\n\nDo you want to do that now?".Fmt(SelectedFeed.ToString().Paren()));
					ApplicationTracker.Default.TrackWarning("No TELDEDOR-Time");
					if (UM.ConfirmOKCancel())
					{
						var cmd2 = new TeldedorPurchaseTimeCommand();
						cmd2.ExecuteOn(this);	
						cc.IsAborted = true;
						return true;	
					}
					cc.IsAborted = true;
					return true;	
				}
				if (SelectedTeldedorFeed.DaysLeft<=0)
				{
					UM.Format("You need to buy some more TeldedorTime™ to analyze this website {0}.\n\nDo you want to do that now?".Fmt(SelectedFeed.ToString().Paren()));
					ApplicationTracker.Default.TrackWarning("TELDEDOR-Time <= 0");
					if (UM.ConfirmOKCancel())
					{
						var cmd2 = new TeldedorPurchaseTimeCommand();
						cmd2.ExecuteOn(this);	
						cc.IsAborted = true;
						return true;	
					}
					cc.IsAborted = true;
					return true;	
				}
			}
			url = AnalyticsFile.GenerateOutputUrl(t).ToUrl();
			if (t==ReportType.Xaml)
			{
				url.OpenAs = FileExtensions.OpenForViewing;
			}

			IReportComposer comp = null;
			GenericDialog<ComposeReportDialogPage> dlg = new GenericDialog<ComposeReportDialogPage>(InitMode.Deferred);
			dlg.Page.ThreadActionName = "Report Generation";
			// Runs on the dialog's worker thread. Any exception while reporting usage is swallowed
			// after composition, so a failed usage call never fails a report that was already
			// built.
			dlg.Page.ThreadAction = delegate()
			{
				ExecContext exe = new ExecContext(dlg.Page);
				exe.PresetLog = dlg.Page.Content._mLog;
				exe.PresetProgressBar = dlg.Page;
				exe.EnableTracing = true;
				comp = CreateComposer(GenerationType.Interactive, exe, t, url, AnalyticsFile, DataFeed);
				comp.ComposeReport();
				try
				{
					if (OnDemandClient.LoginToken!=null&&SelectedFeed!=null)
					{
						exe.LogStandardLine("Logging usage".Ellipses());
						OnDemandClient.ReportUsage(SelectedFeed.WebPropertyId, t, comp.ComposeTime);
						exe.LogStandardLine("Done!");
					}
				}
				catch (Exception)
				{
				}
			};
			bool? ok = dlg.Run(this);
			// Saved whatever the dialog result, so the file keeps the log of failed or cancelled
			// runs too.
			AnalyticsFile.LastMessages = dlg.Page.Content._mLog.Text;
			// comp stays null when the thread action failed before CreateComposer returned.
			// Otherwise its tables are collected even if the run was cancelled.
			if (comp!=null)
			{
				foreach (ReportTable tt in comp.GeneratedTables)
				{
					LastTables.Add(tt);
				}
			}
			if (ok.IsFalse())
			{
				ApplicationTracker.Default.TrackWarning("Generate Canceled");
			}
			if (ok.IsTrue())
			{
				// Writes a sidecar file next to the output, holding a copy of the report
				// definition, the output URL and the time. It then bumps the output-folder change
				// counter.
				new GeneratedReportFile(new System.Xml.Linq.XDocument(AnalyticsFile.Document)) { GeneratedUrl = url, GenerationTime = DateTime.Now }
					.Save(url.AddExtension(GeneratedReportFile.Extension));
				GeneratedReportFile.DefaultOutputFolderChangeCount++;
				ApplicationTracker.Default.TrackCustomEvent("Generate",t.ToString(),comp.ComposeTime);
				// When the auto-open box is checked, doFileOpen is false and the report opens
				// without asking. A report with bad tables sets it back to true so the question is
				// always asked.
				bool doFileOpen = 
					!dlg.Page.Content.registry_true_AutoOpen.IsChecked.IsTrue();
				if (AnalyticsFile.EnableOnCompletedSoundEffect)
				{
					System.Media.SystemSounds.Exclamation.Play();
				}

				if (comp.BadTableCount>0)
				{
					System.Media.SystemSounds.Exclamation.Play();
					System.Media.SystemSounds.Exclamation.Play();
					System.Media.SystemSounds.Exclamation.Play();
					UM.Format("The report was generated but there were problems with only partially downloaded data from {0}.\n\nCheck the report for details.\n\nDo you want to view the report now?".Fmt(AnalyticsFile.Provider));
					doFileOpen = true;
				}
				else
				{
					UM.Format("The report was successfully generated.\n\nDo you want to view it?");
				}
				if (!doFileOpen||UM.ConfirmYesNo())
				{
					// Office and PDF outputs go to TrySendFile for an external application.
					// Anything else, such as Xaml, opens in an editor pane.
					if (url.HasExtensionIn(FileExtensions.MsOfficePowerPoint.Extensions))
					{
						UM.TrySendFile(null, url);
					}
					else if (url.HasExtensionIn(FileExtensions.MsOfficeWord.Extensions))
					{
						UM.TrySendFile(null, url);
					}
					else if (url.HasExtensionIn(FileExtensions.MsOfficeExcel.Extensions))
					{
						UM.TrySendFile(null,url);
					}
					else if (url.HasExtensionIn(FileExtensions.AdobePdf.Extensions))
					{
						UM.TrySendFile(null, url);
					}
					else
					{
						MdiEditor.OpenFile(url, true);
					}
				}
				comp.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Returns the first reason the scheduler cannot run, or null when it can.
		/// checkGlobalFlag=false lets the manual "now" command ignore the global disable switch
		/// while keeping all the other conditions.
		/// </summary>
		protected string GetSchedulerMessage(bool checkGlobalFlag)
		{
			if (checkGlobalFlag && DisableReportScheduler)
			{
				return "The {0} switch is turned on.".Fmt("Disable Report Scheduler".Quote());
			}
			if (CurrentUrl==null||!CurrentUrl.DoesFileExist())
			{
				return "The Report Scheduler is turned off until this report definition is saved to the disk.";
			}
			if (DataFeed.LoginToken==null)
			{
				return "The Report Scheduler is turned off until you are logged into {0}.".Fmt(AnalyticsFile.Provider);
			}
			if (OnDemandClient.LoginToken==null)
			{
				if (AnalyticsFile.TeldedorAccountName==null)
				{
					return "You need a TELDEDOR account to use this feature.";
				}
				else
				{
					return "The Report Scheduler is turned off until you are logged into your TELDEDOR account.";
				}
			}
			if (!IsFreeOfCharge&&SelectedTeldedorFeed==null)
			{
				return "You need to purchase some {0} for the website/feed {1}.".Fmt(TeldedorCash.TimeName,AnalyticsFile.UIWebSiteAddress);
			}
			if (!IsFreeOfCharge&&SelectedTeldedorFeed.DaysLeft<=0)
			{
				return "You need to purchase some more {0} for the website/feed {1}.".Fmt(TeldedorCash.TimeName,AnalyticsFile.UIWebSiteAddress);
			}

			return null;
		}

		/// <summary>
		/// Runs every 15 minutes. It skips while a modal is open or the schedule is Off, shows any
		/// blocking reason on the scheduler page, and otherwise tries to produce the report due
		/// today.
		/// </summary>
		private void SchedulerTimer_Tick(object sender, EventArgs e)
		{
			if (UserMessenger.CurrentModalOpenCount>0)
			{
				return;
			}
			if (AnalyticsFile.ScheduleTime==ScheduleTime.Off)
			{
				return;
			}
			SchedulerDialogPage page = PageSelector.GetPage<SchedulerDialogPage>();

			string msg = GetSchedulerMessage(true);
			if (msg!=null)
			{
				page.Content._mMessage.Text = msg;
				return;
			}
			page.Content._mMessage.Text = "";
			GenerateScheduledReport();
		}

		/// <summary>
		/// Returns without doing anything when no report is due, such as on the wrong day, before
		/// ScheduleHour, or when today's tag file already exists. Otherwise it shows a status
		/// message around generation.
		/// </summary>
		protected void GenerateScheduledReport()
		{
			IUrl tagfile = GetNextScheduleUrl(); 
			if (tagfile==null)
			{
				return;
			}
			SchedulerDialogPage page = PageSelector.GetPage<SchedulerDialogPage>();
			string msg = "Generating and sending scheduled report".Ellipses();
			page.Content._mMessage.Text = msg;
			ExecContext.PushStatus(msg);
			GenerateScheduledReport(tagfile);
			page.Content._mMessage.Text = "";
			ExecContext.PopStatus();
		}

		/// <summary>
		/// Composes the report unattended into the output URL and mails it, base64-encoded, to the
		/// file's own Teldedor account. It adds a message body with remaining days, visit counts
		/// and top pages. It then records this run as the latest, so the next run can compare visit
		/// counts.
		/// </summary>
		protected void GenerateScheduledReport(IUrl tagfile)
		{
			SchedulerDialogPage page = PageSelector.GetPage<SchedulerDialogPage>();
			DataFeed feed = DataFeed;
			WebAnalyticsFile afile = AnalyticsFile;
			SyncDataFeed(true);
			ReportType t = afile.ReportType;
			IUrl url = AnalyticsFile.GenerateOutputUrl(t).ToUrl();

			GenericDialog<ThreadProgressDialogPage> dlg = new GenericDialog<ThreadProgressDialogPage>(InitMode.Deferred);
			dlg.Page.AutoClosePostThreadAction = true;
			dlg.Page.ActionCaption = "Generating scheduled report".Ellipses();
			dlg.Page.ActionCaptionBody = "Generating the scheduled report. This dialog will automatically close when finished.";
			dlg.Page.ThreadActionName = "Scheduled Report Generation";
			dlg.Page.ThreadAction = delegate()
			{
				ExecContext exe = new ExecContext(this);
				exe.PresetLog = page.Content._mLog;
				exe.EnableTracing = true;

				ReportRequestFile latest = null;
				int changeTrigger = AnalyticsFile.ScheduleVisitsCountTrigger;
				// check XML tag file
				IUrl oldtag = tagfile.ToName("Latest_{0}.txt".Fmt(CurrentUrl.GetNameHashCode()));
				if (oldtag.DoesFileExist())
				{
					string oldFileUrl = FileSystem.Default.ReadString(oldtag);
					IUrl oldFile = new Url(oldFileUrl);
					latest = new ReportRequestFile();
					latest.Load(oldFile);

					DataFeed.AssureSelectionStats(afile);
					if (changeTrigger>0)
					{
						// Relative change in visits against the last sent report, truncated to a
						// whole percent. For example, 1000 visits now against 900 gives dif 100
						// and dp 10, so a 15% trigger stops here. With 0 visits now, dp is
						// int.MaxValue if dif is non-zero and 0 if both are 0.
						int dif = afile.SelectionVisits - latest.ReportVisits;
						int dp = afile.SelectionVisits!=0 ? (int)(Math.Abs((double)dif)/(double)afile.SelectionVisits*100) : (dif!=0 ? int.MaxValue : 0);
						if (dp<changeTrigger)
						{
							string msg = "Visits count change trigger ({0}%) not fired: difference is only {1}%.".Fmt(changeTrigger, dp);
							exe.LogStandardLine(msg);
							// Leaving the thread action here sends nothing and writes no new
							// pointer, so the next due run compares against the same old report.
							return;								
						}
					}
				}

				// create the pending request
				ReportRequestFile req = new ReportRequestFile();

				req.SourceUrl = tagfile;
				req.TeldedorAccountName = afile.TeldedorAccountName;
				req.ReportName = afile.ReportName;
				req.ReportGenerationDate = DateTime.Now;
				req.ReportStartDate = afile.ComputedDateSpan.Start;
				req.ReportEndDate = afile.ComputedDateSpan.End;
				// The report name falls back to the editor's file name and then to "Untitled".
				if (req.ReportName.IsNull() && CurrentUrl!=null)
				{
					req.ReportName = CurrentUrl.NameWithoutExtension;
				}
				if (req.ReportName.IsNull())
				{
					req.ReportName = "Untitled";
				}

				IReportComposer cc = CreateComposer(GenerationType.Unattended, exe, t, url, afile, feed);
				try
				{
					cc.ComposeReport();

					byte[] bb = FileSystem.Default.ReadBytes(url);
					string b64 = Convert.ToBase64String(bb);

					req.ReportData = b64;
					req.ReportType = t;
					req.ReportVisits = afile.SelectionVisits;

					StringList to = new StringList();
					to.AddUnique(afile.TeldedorAccountName);
					req.ReportRecipients = to;
					req.ReportMessageSubject = "TELDEDOR Report Scheduler: {0} - {1}".Fmt(req.ReportName,afile.ComputedDateSpan);

					StringBuilder mb = new StringBuilder();
					mb.AppendLine("Attached is your scheduled report {0}.".Fmt(req.ReportName.Quote()));
					mb.AppendLine("Schedule frequency: {0}".Fmt(afile.ScheduleTime.ToUI()));
					mb.AppendLine();
					TeldedorAccountFeedEntry teldedorFeed = SelectedTeldedorFeed;
					// Fewer than 8 days left switches the line to an upper-case warning. Without a
					// matching Teldedor feed, no line about days is written.
					if (teldedorFeed!=null&&teldedorFeed.DaysLeft<8)
					{								
						mb.AppendLine("YOU HAVE ONLY {0} DAY(S) LEFT OF {1} for the website/feed {2}.".Fmt(teldedorFeed.DaysLeft,TeldedorCash.TimeName,AnalyticsFile.UIWebSiteAddress));
					}
					else if (teldedorFeed!=null)
					{
						mb.AppendLine("You have {0} day(s) left of {1} for the website/feed {2}.".Fmt(teldedorFeed.DaysLeft,TeldedorCash.TimeName,AnalyticsFile.UIWebSiteAddress));
					}
					mb.AppendLine();
					mb.AppendLine("Report time period: {0}".Fmt(afile.ComputedDateSpan));
					mb.AppendLine("Number of visits this time period: {0}".Fmt(afile.SelectionVisits));
					if (latest!=null&&latest.ReportDateSpan!=null)
					{
						mb.AppendLine();
						mb.AppendLine("Previous report was generated and sent: {0}".Fmt(latest.ReportGenerationDate.Value.ToLongDateString()));
						mb.AppendLine("Previous report time period: {0}".Fmt(latest.ReportDateSpan));
						mb.AppendLine("Previous report visit count: {0}".Fmt(latest.ReportVisits));
					}
					mb.AppendLine();
					ReportComposer comp = cc as ReportComposer;
					if (comp!=null && comp.TablePagesViewed!=null)
					{
						mb.AppendLine("Popular pages this time period:");
						mb.AppendLine();
						// Lists at most the first 10 rows of the composer's page table, using the
						// path alone when the title is empty.
						foreach (System.Data.DataRow r in comp.TablePagesViewed.DataRows.Take(10))
						{
							string title = r.Get<string>("Title");
							string path = r.Get<string>("Path");
							if (title.IsNull())
							{
								mb.AppendLine("{0}".Fmt(path));								
							}
							else
							{
								mb.AppendLine("{0} - {1}".Fmt(title,path));
							}
						}
					}

					req.ReportMessageBody = mb.ToString();
					exe.LogStandardLine("Sending report to {0}".Fmt(req.ReportRecipients.ToString(", ")).Ellipses());

					OnDemandClient.PublishReport(req);

					exe.LogStandardLine("Report sent.");

					ApplicationTracker.Default.TrackCustomEvent("GenerateScheduled",t.ToString(),cc.ComposeTime);

					// clear data
					req.ReportData = null;

					// save tag file
					req.Save();

					// Stores the request's SourceUrl, the tag file, in the Latest_ pointer. The
					// next run reads that URL and loads it as the previous report.
					IUrl newtag = tagfile.ToName("Latest_{0}.txt".Fmt(CurrentUrl.GetNameHashCode()));
					FileSystem.Default.WriteUrl(req.SourceUrl.ToString(),newtag);

				}
				finally
				{
					if (cc!=null)
					{
						cc.Dispose();
					}
				}
			};
			bool? ok = dlg.Run(this);
		}

		/// <summary>
		/// Builds a tag file name from the report name hash, "_Temp_" and the current time. It
		/// never equals the dated name GetNextScheduleUrl looks for, so a manual run does not mark
		/// today's scheduled report as done.
		/// </summary>
		protected IUrl GetTempScheduleUrl()
		{
			string filename = DateTime.Now.ToString().ToFileName();
			IUrl tfolder = GeneratedReportFile.DefaultScheduledFolder;
			string fn = CurrentUrl.GetNameHashCode()+"_Temp_"+filename;
			IUrl tagfile = tfolder.AddFile(fn,"xml");
			return tagfile;
		}

		/// <summary>
		/// Returns today's tag file only when the schedule wants a report today, no tag file with
		/// that name exists yet, and the current hour has reached ScheduleHour. For example, with
		/// ScheduleHour 9, a tick at 08:45 returns null and one at 09:00 returns the file.
		/// </summary>
		protected IUrl GetNextScheduleUrl()
		{
			string tag = GetNextScheduleTag();
			if (tag==null)
			{
				return null;
			}

			IUrl tfolder = GeneratedReportFile.DefaultScheduledFolder;
			string fn = CurrentUrl.GetNameHashCode()+"_"+tag;
			IUrl tagfile = tfolder.AddFile(fn,"xml");
			if (tagfile.DoesFileExist())
			{
				return null;
			}
			int hour = AnalyticsFile.ScheduleHour;
			if (DateTime.Now.Hour<hour)
			{
				// not the time yet
				return null;
			}

			return tagfile;
		}

		/// <summary>
		/// Returns today's long date as a file name when the schedule fires today, and null
		/// otherwise. Monthly fires only on day 1, Weekdays only from Monday to Friday, and each
		/// weekly value only on its named day. A value the switch does not list throws
		/// NotSupportedException.
		/// </summary>
		protected string GetNextScheduleTag()
		{
			if (DisableReportScheduler)
			{
				return null;
			}
			string tag;

			DateTime now = DateTime.Today;
			tag = now.ToLongDateString().ToFileName();

			switch (AnalyticsFile.ScheduleTime)
			{
				case ScheduleTime.Off:
					return null;
				case ScheduleTime.Daily:
					return tag;
				case ScheduleTime.Weekdays:
					if (DateTime.Today.DayOfWeek!=DayOfWeek.Saturday&&DateTime.Today.DayOfWeek!=DayOfWeek.Sunday)
					{
						return tag;
					}
					break;
				case ScheduleTime.Monthly:
					if (DateTime.Today.Day==1)
					{
						return tag;
					}
					break;
				case ScheduleTime.MondayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Monday)
					{
						return tag;
					}
					break;
				case ScheduleTime.TuesdayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Tuesday)
					{
						return tag;
					}
					break;
				case ScheduleTime.WednesdayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Wednesday)
					{
						return tag;
					}
					break;
				case ScheduleTime.ThursdayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Thursday)
					{
						return tag;
					}
					break;
				case ScheduleTime.FridayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Friday)
					{
						return tag;
					}
					break;
				case ScheduleTime.SaturdayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Saturday)
					{
						return tag;
					}
					break;
				case ScheduleTime.SundayWeekly:
					if (DateTime.Today.DayOfWeek==DayOfWeek.Sunday)
					{
						return tag;
					}
					break;
				default:
					throw new NotSupportedException();
			}
			return null;
		}

		/// <summary>
		/// Always returns a new TeldedorWebAnalyticsFile, ignoring url. CreateComposer casts to
		/// that type.
		/// </summary>
		protected virtual WebAnalyticsFile AllocXmlFile(IUrl url)
		{
			WebAnalyticsFile afile = new TeldedorWebAnalyticsFile();
			return afile;
		}

		/// <summary>
		/// Opening a spreadsheet-extension file loads a ReportSheet package, and opening an
		/// archive-extension file loads a DataArchive. Both turn off every save path, register the
		/// package for disposal, take the report definition from the package and mark the feed with
		/// the "archive" token. Other files go to the base class.
		/// </summary>
		protected override void OpenFile1(IUrl url)
		{
            if (url.HasExtensionIn(FileExtensions.MsOfficeExcel.Extensions))
            {
                EnableSaveFile = false;
                EnableSaveAsFile = false;
                EnableSaveToFile = false;
                ReportSheet = new ReportSheet();
                ThingsToDispose.Add(ReportSheet);
                ReportSheet.OpenPackage(url);
                XmlFile = ReportSheet.AnalyticsFile;
                // The sheet path also disables the feed, while the archive path below instead
                // wires the archive in as the feed's read source.
                DataFeed.LoginToken = "archive";
                DataFeed.Disabled = true;
                return;
            }

			if (url.HasExtensionIn(FileExtensions.RalrarexAnalyticsArchive.Extensions))
			{
				EnableSaveFile = false;
				EnableSaveAsFile = false;
				EnableSaveToFile = false;
				Archive = new DataArchive();
				ThingsToDispose.Add(Archive);
				Archive.OpenPackage(url);
				XmlFile = Archive.AnalyticsFile;
                DataFeed.LoginToken = "archive";
				DataFeed.ReadArchive = Archive;
				return;
			}
			
			base.OpenFile1 (url);
		}
		
		/// <summary>
		/// Seeds a new report definition with the provider user name, Teldedor account name and
		/// provider last persisted by a login. The provider falls back to the file's
		/// DefaultProvider.
		/// </summary>
		protected override XmlFile CreateXmlFile(IUrl url)
		{
			WebAnalyticsFile afile = AllocXmlFile(null);
			afile.UserName = PersistentSettings.Shared.GetString("UserName",null);
			afile.TeldedorAccountName = PersistentSettings.Shared.GetString("TeldedorAccountName",null);
			afile.Provider = PersistentSettings.Shared.GetEnum("Provider",afile.DefaultProvider);
			return afile;
		}

		/// <summary>
		/// Restores the cache id and then tries auto-login. Sheet, archive and demo files always
		/// log in, and other providers log in only when a stored entry exists under the hash of the
		/// user name or account name. It ends by creating the 15-minute scheduler timer, which is
		/// not reached when auto-login is disabled or the provider auto-login fails.
		/// </summary>
		protected override void OnAfterOpened()
		{
			base.OnAfterOpened();
			if (AnalyticsFile!=null)
			{
				DataFeed.CacheId = AnalyticsFile.CacheId;
			}
			if (DisableAutoLogin)
			{
				ExecContext.SetStatus("Auto-login is disabled.");
				return;
			}
			else
			{
				if (AnalyticsFile.ReportSheet!=null)
				{
					ProviderLogin(true);
				}
				else if (AnalyticsFile.Archive!=null)
				{
					ProviderLogin(true);
				}
				else if (AnalyticsFile.Provider.IsDemo())
				{
					ProviderLogin(true);
				}
				else
				{
					if (!AnalyticsFile.UserName.IsNull())
					{
						string s = PersistentSettings.SharedUserStore.GetString("Misc/Account/"+AnalyticsFile.UserName.GetHashCode().ToString(), "");
						if (!s.IsNull())
						{
							if (!ProviderLogin(true))
							{
								return;
							}
						}
					}
					if (!AnalyticsFile.TeldedorAccountName.IsNull())
					{
						string s = PersistentSettings.SharedUserStore.GetString("Misc/TeldedorAccount/"+AnalyticsFile.TeldedorAccountName.GetHashCode().ToString(), "");
						if (!s.IsNull())
						{
							TeldedorLogin(true);
						}
					}
				}
			}
			if (SchedulerTimer==null)
			{
				// A report already due at open time is announced, and answering Yes sets the
				// global DisableReportScheduler switch, which stops scheduled runs in every
				// editor, not only this one.
				if (GetNextScheduleUrl()!=null)
				{
					UM.Format("The Report Scheduler is about to generate and send a report, would you like to cancel the report?");
					if (UM.ConfirmYesNo())
					{
						DisableReportScheduler = true;
					}
				}
				SchedulerTimer = new System.Windows.Threading.DispatcherTimer();
				
			    SchedulerTimer.Interval = new TimeSpan(0,0,15,0,0); // 15 min
				SchedulerTimer.Tick += new EventHandler(SchedulerTimer_Tick);
				SchedulerTimer.Start();
			}
		}

		/// <summary>
		/// Stops both timers before the base close, so no tick runs against a closed editor.
		/// </summary>
		protected override void OnPaneClosed()
		{
			if (OnDemandTimer!=null)
			{
				OnDemandTimer.Stop();
				OnDemandTimer = null;
			}
			if (SchedulerTimer!=null)
			{
				SchedulerTimer.Stop();
				SchedulerTimer = null;
			}
			base.OnPaneClosed();
		}

		/// <summary>
		/// Asks for confirmation with one of three messages when this editor is processing remote
		/// requests, has a schedule, or both. Declining keeps the pane open. Otherwise the base
		/// class decides.
		/// </summary>
		public override bool ConfirmCanClose()
		{
			if (ProcessingRequests&&AnalyticsFile.ScheduleTime!=ScheduleTime.Off)
			{
				UM.Format("The Report Scheduler is enabled for this report and the report is configured to process Remote Reporting requests.\nDo you still want to close it?");
				if (!UM.ConfirmYesNo())
				{
					return false;
				}
			}
			else if (ProcessingRequests)
			{
				UM.Format("This report is configured to process Remote Reporting requests.\nDo you still want to close it?");
				if (!UM.ConfirmYesNo())
				{
					return false;
				}
			}
			else if (AnalyticsFile.ScheduleTime!=ScheduleTime.Off)
			{
				UM.Format("The Report Scheduler is enabled for this report.\nDo you still want to close it?");
				if (!UM.ConfirmYesNo())
				{
					return false;
				}
			}
			return base.ConfirmCanClose();
		}

      public ObservableCollection<ReportTable> LastTables { get; set; }

		/// <summary>
		/// Resolves the provider feed for this file. It is null unless the computed user name
		/// matches the feed's user and a login token exists. An empty or unmatched Feed name falls
		/// back to the first user entry, so a stale name still yields a feed. The setter stores the
		/// entry's WebPropertyId, or null.
		/// </summary>
		public AccountEntry SelectedFeed 
		{
			get
			{
				if (AnalyticsFile==null)
				{
					return null;
				}
				if (AnalyticsFile.ComputedUserName!=DataFeed.UserName)
				{
					return null;
				}
				if (DataFeed.LoginToken==null)
				{
					return null;
				}
				if (AnalyticsFile.Feed.IsNull())
				{
					return DataFeed.UserEntries.FirstOrDefault();
				}
				var ent = DataFeed.UserEntries.Where(p => p.HasName(AnalyticsFile.Feed)).FirstOrDefault();
				if (ent!=null)
				{
					return ent;
				}
				return DataFeed.UserEntries.FirstOrDefault();
			}
			set
			{
				if (value!=null)
				{
					AnalyticsFile.Feed = value.WebPropertyId;
				}
				else
				{
					AnalyticsFile.Feed = null;
				}
			}
		}

		/// <summary>
		/// Finds the purchased-time entry in the Teldedor account data whose name the selected
		/// provider feed has. It returns null when either side is missing.
		/// </summary>
		public TeldedorAccountFeedEntry SelectedTeldedorFeed
		{
			get
			{
				var sf = SelectedFeed;
				if (sf==null)
				{
					return null;
				}
				if (OnDemandClient.AccountData==null)
				{
					return null;
				}
				var ent = OnDemandClient.AccountData.GetEntries().Where(p => sf.HasName(p.Name)).FirstOrDefault();
				return ent;
			}
		}		

		/// <summary>
		/// Unlike SelectedFeed, an empty or unmatched split feed name gives null rather than
		/// falling back to the first entry.
		/// </summary>
		public AccountEntry SelectedSplitFeed 
		{
			get
			{
				if (AnalyticsFile.SplitFeed.IsNull())
				{
					return null;
				}
				var ent = DataFeed.UserEntries.Where(p => p.HasName(AnalyticsFile.SplitFeed)).FirstOrDefault();
				if (ent!=null)
				{
					return ent;
				}
				return null;
			}
			set
			{
				if (value!=null)
				{
					AnalyticsFile.SplitFeed = value.WebPropertyId;
				}
				else
				{
					AnalyticsFile.SplitFeed = null;
				}
			}
		}

		/// <summary>
		/// Manual scheduled run. After confirmation and the scheduler checks, with the global
		/// switch ignored, it clears the log and generates to a temporary tag file, so the day's
		/// regular run still happens.
		/// </summary>
		protected bool OnScheduleReportNowCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}

			UM.Format("Would you like to generate and send a report now?");
			if (!UM.ConfirmYesNo())
			{
				cc.IsAborted = true;
				return true;
			}

			string msg = GetSchedulerMessage(false);
			if (msg!=null)
			{
				UM.Format(msg);
				UM.ConfirmOK();
				cc.IsAborted = true;
				return true;
			}

			SchedulerDialogPage page = PageSelector.GetPage<SchedulerDialogPage>();
			page.Content._mLog.ClearLog();
			GenerateScheduledReport(GetTempScheduleUrl());
			return true;
		}

		protected bool OnFileSaveArchiveCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(!AnalyticsFile.ComputedUserName.IsNull() || DataFeed.LoginToken!=null && CurrentUrl!=null);
				return true;
			}
			SyncDataFeed(false);
			GenericDialogWithCaller<SaveArchiveDialogPage,AnalyticsEditor> dlg = new GenericDialogWithCaller<SaveArchiveDialogPage,AnalyticsEditor>(this);
			dlg.Run(this);	
			return true;
		}

		/// <summary>
		/// Acts as a toggle. With a token, it asks before signing off by clearing the token, and
		/// otherwise opens the interactive Teldedor login.
		/// </summary>
		protected bool OnTeldedorLoginCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				cc.IsChecked = (OnDemandClient.LoginToken!=null);
				return true;
			}

			if (OnDemandClient.LoginToken!=null)
			{
				UM.Format("Sure you want to sign off?");
				if (!UM.ConfirmYesNo())
				{
					cc.IsAborted = true;
					return true;
				}

				OnDemandClient.LoginToken = null;
				return true;
			}

			TeldedorLogin(false);
			return true;
		}

		/// <summary>
		/// Returns false when the analysis service host does not resolve, and prompts only for
		/// manual logins. The dialog is prefilled with the account name, or with the provider user
		/// name when domain restrictions apply. On success, a changed name is written into the
		/// account page's bound control, persisted, and the page is reloaded.
		/// </summary>
		private bool TeldedorLogin(bool autoLogin)
		{
			if (!CheckNetwork(false,!autoLogin))
			{
				return false;	// offline
			}

			string oldU = AnalyticsFile.TeldedorAccountName;

			if (WebAnalyticsFile.HardCodedUserDomains.Count>0)
			{
				oldU = AnalyticsFile.UserName;
			}
			TeldedorAccountDialogPage page = PageSelector.GetPage<TeldedorAccountDialogPage>();

			GenericDialog<TeldedorLoginDialogPage> dlg = new GenericDialog<TeldedorLoginDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.Content._mUserName.SetControlValue(oldU);
			dlg.Page.OnDemandClient = OnDemandClient;
			if (autoLogin)
			{
				dlg.WindowFirstTimeActivated += delegate(object sender, EventArgs e)
				{
					dlg.CloseWithResult(true);
				};
			}
			bool? ok = dlg.Run(this);	
			if (!ok.IsTrue())
			{
				return false;
			}
	
			// check for login with new username
			var newU = dlg.Page.Content._mUserName.GetControlString();
			if (newU!=oldU)
            {
				page.Content.sync_XmlFile_TeldedorAccountName.SetControlValue(newU);
			}

			PersistentSettings.Shared.Set("TeldedorAccountName",newU);
			page.ReloadFromBag();
			return true;
		}

		protected bool OnTeldedorManageAccountCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(OnDemandClient.LoginToken!=null);
				return true;
			}

			GenericDialog<EditTeldedorAccountDialogPage> dlg = new GenericDialog<EditTeldedorAccountDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.OnDemandClient = this.OnDemandClient;
			dlg.Page.DataFeed = DataFeed;
			dlg.Run(this);	
			return true;
		}

		protected bool OnTeldedorPurchaseTimeCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled =
					(OnDemandClient.LoginToken!=null);
				return true;
			}

			GenericDialog<PurchaseTimeDialogPage> dlg = new GenericDialog<PurchaseTimeDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.OnDemandClient = OnDemandClient;
			dlg.Page.DataFeed = DataFeed;
			dlg.Page.SelectedFeed = SelectedFeed;
			dlg.Run(this);
			return true;
		}

		/// <summary>
		/// Routes each command by type to its handler, with the first match winning, and routes the
		/// debug commands by name. Each handler answers both the update pass (InUpdate) and the
		/// execute pass. Unmatched commands go to the base editor.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is BatchTestCommand)
			{
				return OnBatchTestCommand(cc);
			}
			if (cc.Command is BatchDownloadCommand)
			{
				return OnBatchDownloadCommand(cc);
			}
			if (cc.Command is FileSaveArchiveCommand)
			{
				return OnFileSaveArchiveCommand(cc);
			}
			if (cc.Command is GenerateReportCommand)
			{
				return OnGenerateReportCommand(cc);
			}
			if (cc.Command is LoginCommand)
			{
				return OnLoginCommand(cc);
			}
			if (cc.Command is TeldedorLoginCommand)
			{
				return OnTeldedorLoginCommand(cc);
			}
			if (cc.Command is TeldedorManageAccountCommand)
			{
				return OnTeldedorManageAccountCommand(cc);
			}
			if (cc.Command is TeldedorPurchaseTimeCommand)
			{
				return OnTeldedorPurchaseTimeCommand(cc);
			}
			if (cc.Command is ScheduleReportNowCommand)
			{
				return OnScheduleReportNowCommand(cc);
			}
			if (cc.IsDebugCommand("regex-test"))
			{
				return OnRegexTestCommand(cc);
			}
			if (cc.IsDebugCommand("upload-definition"))
			{
				return OnUploadDefinitionCommand(cc);
			}
			if (cc.IsDebugCommand("upload-request"))
			{
				return OnUploadRequestCommand(cc);
			}
			if (cc.IsDebugCommand("download-requests"))
			{
				return OnDownloadRequestsCommand(cc);
			}
			if (cc.IsDebugCommand("process-requests"))
			{
				return OnProcessRequestsCommand(cc);
			}
			return base.OnCommand(cc);
		}

		/// <summary>
		/// Adds a bold "Generate" label followed by the default generate command and the PDF, Word,
		/// PowerPoint and spreadsheet variants.
		/// </summary>
		protected override void InitializeToolBar(CustomToolBar item)
		{
         Label l = Command.AddLabel(item, "Generate");
         l.FontWeight = FontWeights.Bold;
         new GenerateReportCommand().AddTo(item, this);

         new GenerateReportPdfCommand().AddTo(item, this);
         new GenerateReportWordCommand().AddTo(item, this);
         new GenerateReportPowerPointCommand().AddTo(item, this);
         new GenerateReportSpreadsheetCommand().AddTo(item, this);
		}

		protected override void InitializeToolBarBottom(CustomToolBar item)
		{
			base.InitializeToolBarBottom (item);
		}

		protected override void InitializePaneDock1(PaneDock dock)
		{
			base.InitializePaneDock1(dock);
		}

		/// <summary>
		/// Convenience overload that composes from the editor's own DataFeed.
		/// </summary>
		public virtual IReportComposer CreateComposer(GenerationType gt, ExecContext exe, ReportType t, IUrl target, WebAnalyticsFile afile)
		{
			return CreateComposer(gt, exe, t, target, afile, DataFeed);
		}

		/// <summary>
		/// Clears the feed's WriteArchive before each composition. It casts afile to
		/// TeldedorWebAnalyticsFile, which throws for any other file type, and tags the composer as
		/// interactive or unattended.
		/// </summary>
		protected virtual IReportComposer CreateComposer(GenerationType gt, ExecContext exe, ReportType t, IUrl target, WebAnalyticsFile afile, DataFeed feed)
		{
			feed.WriteArchive = null;
			ReportComposer composer = new ReportComposer(exe, t, target, (TeldedorWebAnalyticsFile)afile, feed);
			composer.GenerationType = gt;
			return composer;
		}

		public DataArchive Archive { get; set; }

		public ReportSheet ReportSheet { get; set; }

		/// <summary>
		/// Creates the provider feed, the service client for ServerName and an empty LastTables
		/// list, which report generation refills. Many members dereference DataFeed and
		/// OnDemandClient without null checks, so both must exist before any command runs.
		/// </summary>
		public AnalyticsEditor()
		{
			HeaderTitle = "Report Editor";
			TitleHideExtension = true;
			EnableToolBar = true;
			EnablePageSelector = true;
			EnableOpenWithProgress = true;
			DataFeed = new DataFeed();
			OnDemandClient = new AnalyticsServiceClient(AnalyticsEditor.ServerName);
			InitialSaveToFolder = WebAnalyticsFile.DefaultFolder;
          LastTables = new ObservableCollection<ReportTable>();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
		}
	}
}
