using System;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.FoundationLibrary;
using System.Net;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// A controller class who's job it is to log a session with GoogleAnalytics and stay in sinc with the collected data.
	/// session is defined by successive hits from the same user within a defined time period after which a new session is started.
	/// </summary>
	public class GoogleAnalyticsSession : Controller
	{
		/// <summary>
		/// GoogleID has no setter, so this is fixed by the constructor or by ParseUrl.
		/// </summary>
		private string _mGoogleId;
		private string _mSite;
		/// <summary>
		/// A random number that cannot be guessed.  It is used to for cache busting when 
		/// doing multiple hits in this session.
		/// </summary>
		private uint _mLastUnique;
		private Panel _mPanel;
		private static bool? _smIsHTTPS;

		/// <summary>
		/// The base session length.  A vistor has to go away for at least the session 
		/// length to create a new session.  
		/// </summary>
		public TimeSpan? SessionLength { get; set; }

		/// <summary>
		/// The last time this session recorded an event.  This is not set by parsing events
		/// only by recording events.
		/// </summary>
		public DateTime? LastEvent { get; private set; }

		/// <summary>
		/// The page path must be a URL/URI, even if the page is not real
		/// </summary>
		public string PagePath { get; set; }
		/// <summary>
		/// The title of the page to track. Only valid on a page view hit.  Will be URL-encoded.
		/// </summary>
		public string PageTitle { get; set; }
		/// <summary>
		/// The hostname from which the tracking request was made.
		/// </summary>
		public string HostName { get; set; }
		/// <summary>
		/// Exists and is integer if Java is enabled.
		/// </summary>
		public bool IsJavaEnabled { get; set; }
		/// <summary>
		/// The complete URL for the document, including protocol (ie http://www.foo.com when displayed).  Will be URL-encoded.
		/// </summary>
		public string Referral { get; set; }
		/// <summary>
		/// Exists and set to 1 when this is the start of a campaign session.
		/// </summary>
		public bool StartCampaignSession { get; set; }
		/// <summary>
		/// Exists and set to 1 if this is a repeat visit triggered by a campaign.
		/// </summary>
		public bool RepeatCampaignSession { get; set; }
		/// <summary>
		/// The language code, if available.  Set by cookies
		/// </summary>
		public string Language { get; set; }
		/// <summary>
		/// The language code of browser.
		/// </summary>
		public string BrowserLanguage { get; set; }
		/// <summary>
		/// Version of tracking JavaScript.
		/// </summary>
		public string TrackingCodeVersion { get; set; }
		/// <summary>
		/// The number of bits of the screen's color-depth.  Display only.
		/// </summary>
		public int ScreenColorDepth { get; set; }
		/// <summary>
		/// The array of 2 dimensions contains the view's width and height, separated, represented like that: 640x480.
		/// Displayed only. Can also say "not defined".
		/// </summary>
		public Size ScreenResolution { get; set; }
		/// <summary>
		/// Defines the type of event. A typical use is to record which part of a custom feature is being used for example.
		/// </summary>
		public string EventAction { get; set; }
		/// <summary>
		/// Read events
		/// Defines a class of objects that includes the event action that is sent.
		/// </summary>
		public string EventLabel { get; set; }
		/// <summary>
		/// An optional string which provides extra information about the event.
		/// </summary>
		public string EventCategory { get; set; }
		/// <summary>
		/// An optional time to indicate the length of time the caller is away from the site in this session.
		/// </summary>
		public TimeSpan? EventTiming { get; set; }
		/// <summary>
		/// An optional integer that is an amount associated with the event.
		/// Publish event
		/// An optional Number value. 
		/// 
		/// </summary>
		public int? EventValue { get; set; }

		/// <summary>
		/// The cookies used for this session
		/// </summary>
		public GoogleAnalyticsCookies Cookies { get; set; }

		/// <summary>
		/// The web site to be tracked.
		/// </summary>
		public string Site
		{
			get { return _mSite; }
			set { _mSite = value; }
		}
		public string GoogleID
		{
			get { return _mGoogleId; }
		}
		/// <summary>
		/// The ID that uniquely identifies a particular visitor
		/// </summary>
		public uint VistorID
		{
			// Cookies stays null until StartSession, FakeSession or the IUrl constructor sets it,
			// so VistorID and SessionID throw before then.
			get { return Cookies.VisitorID; }
		}

		/// <summary>
		/// A single visit to a site may contain multiple hits and events. A visit ends when 30 minutes (session length) has expired
		/// with no new hits or events beign registered.
		/// Note: a campaign must be provided, otherwise a '(direct)' campaign is assumed (indicating that a visitor came
		/// directly to a site without a referral from a search engine, a link from another site, etc.)
		/// </summary>
		public uint SessionID
		{
			get { return Cookies.SessionID; }
		}

		public Panel Panel
		{
			get { return _mPanel; }
		}

		/// <summary>
		/// BuildUrl writes and ParseUrl reads these names, so changing one affects both directions.
		/// </summary>
		public static string AccountStringParam { get { return "utmac"; } } //	'acct' variable (concatenated product and account string used to identify a user profile login) 
		public static string CookiesParam { get { return "utmcc"; } } //	Cookie values go here. 
		public static string StartCampaignSessionParam { get { return "utmcn"; } } //	'control new' (start of campaign session)
		public static string RepeatCampaignSessionParam { get { return "utmcr"; } } //	'control repeat' (repeat campaign visit) 
		public static string LanguageParam { get { return "utmcs"; } } //	'char set encoding' (language encoding, sometimes handy instead of language cookie) 
		public static string PageTitleParam { get { return "utmdt"; } } //	'document title' (title for the page)
		public static string EventTrackingDataParam { get { return "utme"; } } //	'Event Tracking data.' (Product Group, Object, Action, Label formatted like so for example: "5(2*1*1*(Simple_Ad_Clicks))")
		public static string FlashVersionParam { get { return "utmfl"; } } //	'flash player' (not used here yet)
		public static string HostNameParam { get { return "utmhn"; } } //	'host name' variable (for a quick look on GA interface)
		public static string ProductCodeParam { get { return "utmipc"; } } //	'Order ID' (ecommerce tracking)
		public static string ProductNameParam { get { return "utmipn"; } } //	'Product Name' (ecommerce tracking)
		public static string VariationsParam { get { return "utmiva"; } } //	'Product Variation' (ecommerce tracking)
		public static string IsJavaEnabledParam { get { return "utmje"; } } //	'java is enabled' variable 
		public static string UniqueIDParam { get { return "utmn"; } } //	'unique id' variable (to void caching along the request's line)
		public static string PagePathParam { get { return "utmp"; } } //	'page name' (internal site search request to trigger internal search reports)
		public static string ReferralParam { get { return "utmr"; } } //	'referral URL' variable (used for source tracking). '0' if no referring URL
		public static string ScreenColorDepthParam { get { return "utmsc"; } } //	'screen color depth' variable (to display in stats)
		public static string ScreenResolutionParam { get { return "utmsr"; } } //	'screen resolution' variable (to display in stats)
		public static string SpecialTypeVariableParam { get { return "utmt"; } } //	'Special Type' variable (used for ecommerce reports)
		public static string BillingCityParam { get { return "utmtci"; } } //	'Billing City' (ecommerce tracking)
		public static string BillingCountryParam { get { return "utmtco"; } } //	'Billing Country' (ecommerce tracking)
		public static string BillingRegionParam { get { return "utmtrg"; } } //	'Billing Region' (ecommerce tracking)
		public static string OrderIDParam { get { return "utmtid"; } } //	'Order ID' (ecommerce tracking)
		public static string ShippingCostParam { get { return "utmtsp"; } } //	'Shipping Cost' (ecommerce tracking)
		public static string AffiliationParam { get { return "utmtst"; } } //	'Affiliation' (ecommerce tracking)
		public static string TotalParam { get { return "utmtst"; } } //	'Total' (ecommerce tracking)
		public static string TaxParam { get { return "utmttx"; } } //	'Tax' (ecommerce tracking)
		public static string BrowserLanguageParam { get { return "utmul"; } } //	'Browser Language' variable
		public static string TrackingCodeVersionParam { get { return "utmwv"; } } //	'urchin module version' variable (to adapt data structure to possible API changes) 

		public GoogleAnalyticsSession(string gaid)
			: this(gaid, "apps.example") { }
		public GoogleAnalyticsSession(string gaid, string site)
			: this(gaid, site, null)
		{
		}
		Object Lock = new Object();
		/// <summary>
		/// A null site falls back to apps.example for the cookies, but HostName takes the argument
		/// as passed, so it stays null and utmhn is left out of requests.
		/// </summary>
		public GoogleAnalyticsSession(string gaid, string site, Panel panel)
		{
			_mPanel = panel;
			_mGoogleId = gaid;
			_mSite = site;
			if (_mSite == null)
				_mSite = "apps.example";
			PagePath = "/";
			HostName = site;
			IsJavaEnabled = true;
			BrowserLanguage = System.Globalization.CultureInfo.CurrentCulture.Name;
			TrackingCodeVersion = "4.6.5";
			// Screen values are read from the primary screen once, at construction, so later
			// display changes are not reflected.
			ScreenColorDepth = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;
			ScreenResolution = new Size(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
		}
		/// <summary>
		/// Creates an instance of this object from an IUrl.
		/// All values will fail quitely
		/// </summary>
		/// <param name="url"></param>
		public GoogleAnalyticsSession(IUrl url)
		{
			// Only ParseUrl runs here, so the site stays null and SessionLength is unset.
			// int.Parse and uint.Parse can throw on malformed values, and that exception reaches
			// the caller.
			ParseUrl(url);
		}
		public void StartSession()
		{
			// New cookies start a new session; the opening hit is a page view with path
			// /StartSession.
			Cookies = new GoogleAnalyticsCookies(_mSite);
			TrackPageView("/StartSession");
		}
		public void FakeSession(DateTime time, string path)
		{
			// Same as StartSession, but the cookies are built for the given time, so the session
			// is recorded as starting then.
			Cookies = new GoogleAnalyticsCookies(_mSite, time);
			TrackPageView(path);
		}
		public void TrackPageView(string path)
		{
			TrackPageView(path, null);
		}
		public void TrackPageView(string path, string title)
		{
			// Any failure while building or sending is swallowed, so tracking never throws into
			// the caller.
			try
			{
				// The lock serialises property updates and URL building on shared instance state.
				// The network call runs later on a worker, so the lock does not cover it.
				lock (Lock)
				{
					PagePath = path;
					PageTitle = title;
					IUrl url = BuildUrl();
					SendRawRequest(url);
				}
			}
			catch (Exception ex)
			{
			}
		}
		public void TrackEvent(string category, string action, string label)
		{
			TrackEvent(category, action, label, null, null);
		}
		public void TrackEvent(string category, string action, string label, TimeSpan? time)
		{
			TrackEvent(category, action, label, time, null);
		}
		public void TrackEvent(string category, string action, string label, TimeSpan? time, int? value)
		{
			try
			{
				lock (Lock)
				{
					// start a new session maybe
					if (SessionLength != null && LastEvent != null)
					{
						// A new session starts only when SessionLength and a previous LastEvent
						// are both set. Example: with 30 minutes and a last event 31 minutes ago,
						// StartSession runs first and sends its own /StartSession page view before
						// this event.
						TimeSpan idle = (DateTime.Now - LastEvent.Value);
						if (idle >= SessionLength.Value)
							StartSession();
					}

					// Only events update LastEvent, so page views do not extend the idle window.
					LastEvent = DateTime.Now;
					// Events are sent with path / and no title; PagePath and PageTitle keep these
					// values afterwards.
					PagePath = "/";
					PageTitle = null;
					EventTiming = time;
					EventValue = value;
					EventCategory = category;
					EventAction = action;
					EventLabel = label;

					IUrl url = BuildUrl();
					SendRawRequest(url);
				}
			}
			catch (Exception ex)
			{
				//don't let thigs blow the app up or spin
			}
		}
		/// <summary>
		/// Builds the __utm.gif GET request from the current property values. Cookies must be set,
		/// or Cookies.ToString() throws.
		/// </summary>
		IUrl BuildUrl()
		{
			/******************
			utma is:
				#Domain Hash   .   Unique ID   .   First Visit   .   Previous Visit   .   Starts With   .   Visit 
						1031513292.	  1253929255.		1335888223.			1335888223.		1335888223.		1
			
			utmb is:
					#Domain Hash   .   Complete Session Page Views   .   Cookie Number   .   Last visit time 
						109877944.7.10.1335893534072
			
			utmc is:
					#Domain Hash 
						109877944
 
			utmz is:
			documentation is vague
					#Domain Hash   .   Last Update Time 
						1333441376327933310.1335888223116705829.1.1.utmcsr=Direct|utmccn=(direct)|utmcmd=(none)
			
			**************/

			Url url = new Url("http://www.google-analytics.com/__utm.gif");
			url.SetUnescapedArgument(AccountStringParam, _mGoogleId);
			url.SetUnescapedArgument(PagePathParam, PagePath);
			if (!PageTitle.IsNull())
				url.SetUnescapedArgument(PageTitleParam, PageTitle);

			if (!HostName.IsNull())
				url.SetUnescapedArgument(HostNameParam, HostName);
			url.SetUnescapedArgument(IsJavaEnabledParam, IsJavaEnabled ? 1 : 0);
			// Each hit gets a fresh value so its URL differs. The cast to uint maps negative hash
			// codes into the upper half of the range, e.g. -1 becomes 4294967295.
			_mLastUnique = (uint)Guid.NewGuid().GetHashCode();
			url.SetUnescapedArgument(UniqueIDParam, (double)_mLastUnique);
			// When Referral is null, utmr is sent as 0.
			if (!Referral.IsNull())
				url.SetUnescapedArgument(ReferralParam, Referral);		// this appears to be empty always
			else
				url.SetUnescapedArgument(ReferralParam, "0");
			if (RepeatCampaignSession)
				url.SetUnescapedArgument(RepeatCampaignSessionParam, 1);
			if (StartCampaignSession)
				url.SetUnescapedArgument(StartCampaignSessionParam, 1);
			url.SetUnescapedArgument(LanguageParam, Language);
			url.SetUnescapedArgument(BrowserLanguageParam, BrowserLanguage);
			url.SetUnescapedArgument(TrackingCodeVersionParam, TrackingCodeVersion);
			// Written as e.g. 32-bit; ParseUrl strips the -bit suffix again.
			url.SetUnescapedArgument(ScreenColorDepthParam, "{0}-bit".Fmt(ScreenColorDepth));
			// Width and height are truncated to int, e.g. 1920x1080.
			string SR = "{0}x{1}".Fmt((int)ScreenResolution.Width, (int)ScreenResolution.Height);
			url.SetUnescapedArgument(ScreenResolutionParam, SR);
			url.SetUnescapedArgument(CookiesParam, Cookies.ToString());

			if (EventCategory != null)
			{
				/////
				/// cthe time and value parameters are funky because there is no way to specify a VALUE 0.  To do this
				/// you have to use the time parameter with 1 ms.  The logic is messy!
				///
				int value = 0;
				// EventTiming takes precedence over EventValue: when both are set, only the
				// milliseconds are sent, e.g. 1.5 seconds gives 1500. With neither set the value
				// is 0.
				if (EventTiming != null)
				{
					TimeSpan ts = EventTiming.Value;
					value = (int)ts.TotalMilliseconds;
				}
				else if (EventValue != null)
				{
					value = EventValue.Value;
				}
				// Example: category Help, action Search, label foo and value 0 give
				// 5(Help*Search*foo)(0).
				string eventData = "5({0}*{1}*{2})({3})"
					.Fmt(EventCategory, EventAction, EventLabel, value);
				url.SetUnescapedArgument(EventTrackingDataParam, eventData);
			}
			string tmp = url.ToString();

			return url;
		}
		void ParseUrl(IUrl url)
		{
			_mGoogleId = url.GetUnescapedArgument(AccountStringParam);
			PagePath = url.GetUnescapedArgument(PagePathParam);
			PageTitle = url.GetUnescapedArgument(PageTitleParam);
			HostName = url.GetUnescapedArgument(HostNameParam);
			// Flags missing from the URL read as false through the default 0.
			IsJavaEnabled = url.GetUnescapedArgumentInt(IsJavaEnabledParam, 0) == 1;
			_mLastUnique = uint.Parse(url.GetUnescapedArgument(UniqueIDParam, "0"));
			Referral = url.GetUnescapedArgument(ReferralParam);
			RepeatCampaignSession = url.GetUnescapedArgumentInt(RepeatCampaignSessionParam, 0) == 1;
			StartCampaignSession = url.GetUnescapedArgumentInt(StartCampaignSessionParam, 0) == 1;
			Language = url.GetUnescapedArgument(LanguageParam);
			BrowserLanguage = url.GetUnescapedArgument(BrowserLanguageParam);
			TrackingCodeVersion = url.GetUnescapedArgument(TrackingCodeVersionParam);

			string ScreenColorDepth = url.GetUnescapedArgument(ScreenColorDepthParam, "");
			// Only values ending in -bit are read, e.g. 24-bit gives 24; any other form leaves
			// ScreenColorDepth unchanged.
			if (ScreenColorDepth.EndsWith("-bit"))
				this.ScreenColorDepth = int.Parse(ScreenColorDepth.Substring(0, ScreenColorDepth.Length - 4));
			string SR = url.GetUnescapedArgument(ScreenResolutionParam, "");
			// Expects WIDTHxHEIGHT, e.g. 1024x768, and uses only the first two parts.
			if (SR.Contains("x"))
			{
				string[] tmp = SR.Split('x');
				int width = int.Parse(tmp[0]);
				int height = int.Parse(tmp[1]);
				ScreenResolution = new Size(width, height);
			}
			Cookies = new GoogleAnalyticsCookies(url);

			//these are optional bits.
			string ev = url.GetUnescapedArgument(EventTrackingDataParam, "");
		}
		///////
		/// <summary>
		/// Starts a new thread to make the actual call.
		/// </summary>
		/// <param name="url"></param>
		void SendRawRequest(IUrl url)
		{
			// Each hit gets its own BackgroundWorker, so calls return before the request completes
			// and hits may finish out of order. The response and any error are discarded.
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (object sender, DoWorkEventArgs args) =>
			{
				HttpWebRequest request = WebRequest.Create(url.ToString()) as HttpWebRequest;
				try
				{
					using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
					{
						if (response != null)
						{
							HttpStatusCode code = response.StatusCode;
							// do nothing with the response? (service gives it back blank)
						}
					}
				}
				catch (Exception ex)
				{
				}
				return;
			};
			worker.RunWorkerAsync();
		}
		public class RequestState
		{
			// This class stores the State of the request.
			public WebRequest Request;
			public WebResponse Response;
			public byte[] Data;
		}
	}
}
