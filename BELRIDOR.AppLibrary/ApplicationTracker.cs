using BELRIDOR.FoundationLibrary;
#region namespaces
using System;
using System.Data.Linq;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
#endregion


namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Track control internals
    /// </summary>
    public class ApplicationTracker : Controller
    {
        /// <summary>
        /// Wraps a GoogleAnalyticsSession. Instances built with the parameterless constructor have
        /// no session, so every Track call on them does nothing.
        /// </summary>
        private string _mGoogleId;
        private string _mSite;
        private GoogleAnalyticsSession _mSession;

        /// <summary>
        /// Track the Panel that the session is created in
        /// </summary>
        public object Panel
        {
            // Panel, SessionLength and StartSession need a session and throw
            // NullReferenceException on a session-less instance.
            get { return _mSession.Panel; }
        }

        /// <summary>
        /// Get the session
        /// </summary>
        public GoogleAnalyticsSession Session
        {
            get { return _mSession; }
        }

        /// <summary>
        /// How long should each session track for ?
        /// </summary>
        public TimeSpan? SessionLength
        {
            get { return _mSession.SessionLength; }
            set { _mSession.SessionLength = value; }
        }

        /// <summary>
        /// Get the current Google Analytics Id for debug purposes
        /// </summary>
        public string GoogleId
        {
            get { return _mGoogleId; }
        }


        /// <summary>
        /// Tracking is off when there is no session or when the global DisableTracking flag is set.
        /// </summary>
        private bool IsTrackingEnabled
        {
            get
            {
                if (_mSession == null)
                    return false;
                if (DisableTracking)
                    return false;
                return true;
            }
        }


        /// <summary>
        /// The default track control instance
        /// </summary>
        public static ApplicationTracker Default { get; set; }

        /// <summary>
        /// Allow users to set whether or not to track applications
        /// </summary>
        public static bool DisableTracking { get; set; }

        /// <summary>
        /// Default is '|'
        /// </summary>
        public static char CategoryDivider = '|';

        /// <summary>
        /// The custom prefix is "Custom|"
        /// </summary>
        public static string CustomPrefix = ApplicationTrackerCategories.Custom + CategoryDivider;
        
        /// <summary>
        /// Start the Default track control instance, etc
        /// </summary>

        static ApplicationTracker()
        {
            // The initial Default has no session and a null GoogleId. All tracking through it is
            // ignored until StartTracking replaces it.
            Default = new ApplicationTracker();
        }

        /// <summary>
        /// Default constructor
        /// </summary>

        public ApplicationTracker()
        {

        }

        /// <summary>
        /// Create an instance for this Google Analytics Id with stats-host.example 
        /// </summary>
        /// <param name="gaid"></param>
        public ApplicationTracker(string gaid)
            : this(gaid, "stats-host.example")
        {

        }

        /// <summary>
        /// Create an application tracking  instance for this
        /// Google Analytics Id and website
        /// </summary>
        /// <param name="gaid"></param>
        /// <param name="site"></param>
        public ApplicationTracker(string gaid, string site)
        {
            _mGoogleId = gaid;
            _mSite = site;
            _mSession = new GoogleAnalyticsSession(gaid, site);
        }

        public ApplicationTracker(string gaid, string site, System.Windows.Controls.Panel panel)
        {
            _mGoogleId = gaid;
            _mSite = site;
            _mSession = new GoogleAnalyticsSession(gaid, site, panel);
        }

        /// <summary>
        /// Start tracking, using this Google Analytics Id as the default instance
        /// </summary>
        /// <param name="googleId"></param>
        /// <param name="name"></param>
        public static ApplicationTracker StartTracking(string googleId, string name)
        {
            return StartTracking(googleId, name, null);
        }

        /// <summary>
        /// Start tracking, using this Google Analytics Id as the default instance
        /// </summary>
        /// <param name="googleId"></param>        
        public static ApplicationTracker StartTracking(string googleId, string name, System.Windows.Controls.Panel panel)
        {
            // The same id returns the existing Default even if name or panel differ, and no new
            // session is started. A null id matches the initial session-less Default and returns
            // it unchanged.
            if (Default != null && Default.GoogleId == googleId)
                return Default;
            // Any other id replaces Default and starts its session straight away.
            Default = new ApplicationTracker(googleId, name, panel);
            Default.StartSession();
            return Default;
        }

        /// <summary>
        /// Start a session
        /// </summary>
        public void StartSession()
        {
            _mSession.StartSession();
        }

        #region PageTracking  ........pageviews

        /// <summary>
        /// Track a pageview with no specified title
        /// with a Path
        /// </summary>
        /// <param name="path"></param>
        public void TrackPageView(string path)
        {
            TrackPageView(path, null);
        }

        /// <summary>
        /// TrackPageView with a Path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        public void TrackPageView(string path, string title)
        {
            if (IsTrackingEnabled == false)
                return;
            _mSession.TrackPageView(path, title);
        }
        #endregion

        #region EventTracking ..........

        public void TrackEvent(string category, string path)
        {
            if (IsTrackingEnabled == false)
                return;
            _mSession.TrackEvent(category, path, null);
        }

        public void TrackEvent(string category, string action, int value)
        {
            if (IsTrackingEnabled == false)
                return;
            // Only the numeric value is sent; title and duration are null.
            _mSession.TrackEvent(category, action, null, null, value);
        }

        public void TrackEvent(string category, string action, TimeSpan span)
        {
            if (IsTrackingEnabled == false)
                return;
            _mSession.TrackEvent(category, action, null, span);
        }

        /// <summary>
        /// Track event with the specified title
        /// </summary>        
        public void TrackEvent(string category, string action, string title)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackEvent(category, action, title, null);
        }

        /// <summary>
        /// Track an event, with specific title
        /// and optound the duration that the event took
        /// </summary>
        public void TrackEvent(string category, string action, string title, TimeSpan? span)
        {
            if (IsTrackingEnabled == false)
                return;

            _mSession.TrackEvent(category, action, title, span);
        }
        #endregion

        #region TrackCommand

        public void TrackCommand(CommandContext cc)
        {
            if (IsTrackingEnabled == false)
                return;

            // Contexts with no command are ignored.
            if (cc.Command == null)
                return;
            
            // Misc and Debug commands are recorded by their Modifier. All others are recorded by
            // full type name.
            if (cc.Command is MiscItemCommand)
            {
                TrackEvent(ApplicationTrackerCategories.Command, "Misc:" + cc.Command.Modifier, cc.Command.Text, cc.Duration);
            }
            else if (cc.Command is DebugCommand)
            {
                TrackEvent(ApplicationTrackerCategories.Command, "Debug:" + cc.Command.Modifier, cc.Command.Text, cc.Duration);
            }
            else
            {
                TrackEvent(ApplicationTrackerCategories.Command, cc.Command.GetType().ToString(), cc.Command.Text, cc.Duration);
            }            
        }
        #endregion

        #region Track Non user command
        public void TrackNonUserCommand(CommandContext cc)
        {
            if (IsTrackingEnabled == false)
                return;

            if (cc.Command == null)
                return;

            if (cc.Command is MiscItemCommand)
            {
                TrackEvent(ApplicationTrackerCategories.NonUserCommand, "Misc:" + cc.Command.Modifier, cc.Command.Text, cc.Duration);
            }
            else if (cc.Command is DebugCommand)
            {
                TrackEvent(ApplicationTrackerCategories.NonUserCommand, "Debug:" + cc.Command.Modifier, cc.Command.Text, cc.Duration);
            }
            else
            {
                TrackEvent(ApplicationTrackerCategories.NonUserCommand, cc.Command.GetType().ToString(), cc.Command.Text, cc.Duration);
            }
        }
        #endregion

        #region Track an exception because of an operation
        public void TrackCommandException(Exception ex, CommandContext cc)
        {
            if (IsTrackingEnabled == false)
                return;

            if (cc.Command == null)
                return;

            // The action joins both type names with '|'. For example,
            // "X.SaveCommand|System.IO.IOException", with the exception message as the title.
            TrackEvent(ApplicationTrackerCategories.CommandExceptions, "{0}|{1}".Fmt(cc.Command.GetType().ToString() ,ex.GetType().ToString()), ex.Message);
        }

        public void TrackCommandException(Exception ex, ExecutedRoutedEventArgs e)
        {
            if (IsTrackingEnabled == false)
                return;

            // The throw below happens only while tracking is enabled. When tracking is off the
            // method returns before the type check.
            if (e.Command is RoutedCommand cmd)
            {
                // For example, ApplicationCommands.Copy gives
                // "System.Windows.Input.ApplicationCommands.Copy".
                string cmdname = cmd.OwnerType.FullName + "." + cmd.Name;
                TrackEvent(ApplicationTrackerCategories.CommandExceptions, "{0}|{1}".Fmt(cmdname, ex.GetType().ToString()), ex.Message);
            }
            else
            {
                throw new Exception("TrackCommandException: The command is not a RoutedCommand");
            }
        }
        #endregion

        #region TrackCommand

        public void TrackCommand(ExecutedRoutedEventArgs e)
        {
            if (IsTrackingEnabled == false)
                return;

            if (e.Command is RoutedCommand cmd)
            {
                string cmdname = cmd.OwnerType.FullName + "." + cmd.Name;
                // The title is null unless the command is a RoutedUICommand.
                TrackEvent(ApplicationTrackerCategories.Command, cmdname, (cmd as RoutedUICommand)?.Text);
            }
            else
            {
                throw new Exception("TrackCommand: The command is not a RoutedCommand");
            }
        }
        #endregion

        #region Tracking exceptions

        /// <summary>
        /// Track an exception
        /// </summary>        
        public void TrackException(Exception ex)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackEvent(ApplicationTrackerCategories.Exception, ex.GetType().ToString(), ex.Message);
        }
        #endregion

        #region nosqlcompact 

        public void TrackNoSqlCompact()
        {
            if (IsTrackingEnabled == false)
                return;
            // Recorded under the Exception category with an empty title.
            TrackEvent(ApplicationTrackerCategories.Exception, "NoSqlCompact", "");
        }
        #endregion

        #region TrackFileOperation
        /// <summary>
        /// Track an event that directly corresponds to FileCommandIds
        /// but without the id format (these are not interchangable
        /// </summary>
        /// <param name="subcategory"></param>
        /// <param name="action"></param>
        public void TrackFileEvent(string subcategory, string action)
        {
            if (IsTrackingEnabled == false)
                return;
            // Builds a long category: with the default divider, ("File", "Open") becomes
            // "File|Open".
            string category = FormatLongCategory(ApplicationTrackerCategories.File, subcategory);
            _mSession.TrackEvent(category, action, null);
        }

        public void TrackOpenFile(IUrl url)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackFileEvent(ApplicationTrackerCategories.OpenFile, url.Extension);
        }

        public void TrackSendFile(string rec, IUrl url)
        {            
            if (IsTrackingEnabled == false)
                return;
            // The action is the extension and the recipient joined by '|'.
            TrackFileEvent(ApplicationTrackerCategories.SendFile, url.Extension + "|" + rec);
        }
        #endregion


        #region Saving

        public void TrackSaveFile(IUrl url, SaveMethod m)
        {
            if (IsTrackingEnabled == false)
                return;

            // Save methods other than these three are not recorded.
            switch(m)
            {
                case SaveMethod.Save:
                    TrackFileEvent(ApplicationTrackerCategories.SaveFile, url.Extension);
                    break;

                case SaveMethod.SaveAs:
                    TrackFileEvent(ApplicationTrackerCategories.SaveFileAs, url.Extension);
                    break;

                case SaveMethod.SaveTo:
                    TrackFileEvent(ApplicationTrackerCategories.SaveFileTo, url.Extension);
                    break;
            }
        }
        #endregion


        #region TrackWarning

        /// <summary>
        /// Track a warning category event
        /// </summary>
        /// <param name="text"></param>
        public void TrackWarning(string text)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackEvent(ApplicationTrackerCategories.Warning, text, null);
        }
        #endregion


        #region TrackPaneFocus
        public void TrackPaneFocus(string panename)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackEvent("PaneFocus", panename, null);
        }
        #endregion

        #region TrackHyperlink

        public void TrackHyperlink(string link)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackEvent("Hyperlink", link, null);
        }
        #endregion

        #region Tracking about Licensing
        /// <summary>
        /// No check here; TrackWarning applies the enabled check.
        /// </summary>
        public void TrackLicenseExpired()
        {
            TrackWarning("LicenseExpired");
        }
        #endregion

        #region TrackCustomEvent ( with all official categories )


        public static string FormatLongCategory(string cat, string subcat)
        {
            // Uses the current CategoryDivider. CustomPrefix was built once at type initialization
            // and does not follow later changes to the divider.
            var s = "{0}{1}{2}".Fmt(cat, ApplicationTracker.CategoryDivider, subcat);
            return s;
        }

        public static string GetSubcategory(string cat)
        {
            // LongCategories are for example: "Command|Edit|Copy"
            // The format is Category | Subcategory | Action
            return cat.ToEndFrom(ApplicationTracker.CategoryDivider);
        }


        public void TrackCustomEvent(string subcategory, string action)
        {
            if (IsTrackingEnabled == false)
                return;
            string category = FormatLongCategory(ApplicationTrackerCategories.Custom, subcategory);
            _mSession.TrackEvent(category, action, null, null, null);
        }

        public void TrackCustomEvent(string subcategory, string action, TimeSpan? time)
        {
            if (IsTrackingEnabled == false)
                return;
            string category = FormatLongCategory(ApplicationTrackerCategories.Custom, subcategory);
            _mSession.TrackEvent(category, action, null, time, null);
        }

        public void TrackCustomEvent(string subcategory, string action, int? value)
        {
            if (IsTrackingEnabled == false)
                return;
            string category = FormatLongCategory(ApplicationTrackerCategories.Custom, subcategory);
            _mSession.TrackEvent(category, action, null, null, value);
        }
        #endregion


        #region TrackHelpEvent (with help categories)

        /// <summary>
        /// Track a help event (like page turn etc)
        /// </summary>
        /// <param name="subcategory"></param>
        /// <param name="action"></param>
        public void TrackHelpEvent(string subcategory, string action)
        {
            if (IsTrackingEnabled == false)
                return;
            string category = FormatLongCategory(ApplicationTrackerCategories.Help, subcategory);
            _mSession.TrackEvent(category, action, null);
        }
        #endregion

        #region Tracking help details

        public void TrackHelpTopic(IUrl url)
        {
            if (IsTrackingEnabled == false)
                return;

            IUrl storageurl;
            // When a file url is extracted, its string becomes the page path. Otherwise the path
            // is "/Help/" plus the url name.
            IUrl fileurl = url.ExtractZipFile(out storageurl);
            if (fileurl != null)
                TrackPageView("/" + fileurl.ToString(), url.Title);
            else
                TrackPageView("/Help/{0}".Fmt(url.Name), url.Title);
        }

        /// <summary>
        /// Track a help topic ID 
        /// </summary>
        /// <param name="id"></param>
        public void TrackHelpTopicId(string id)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackHelpEvent(ApplicationTrackerCategories.TopicId, id);
        }
        /// <summary>
        /// Track a help topic index term 
        /// </summary>
        /// <param name="id"></param>
        public void TrackHelpTopicIndexTerm(string id)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackHelpEvent(ApplicationTrackerCategories.IndexTerm, id);
        }

        /// <summary>
        /// Track an unknownj help topic ID 
        /// </summary>     
        public void TrackHelpTopicMissingId(string id)
        {
            if (IsTrackingEnabled == false)
                return;
            
            TrackHelpEvent(ApplicationTrackerCategories.MissingId, id);
        }

        /// <summary>
        /// Track a help topic search ..
        /// 
        /// This could be any search phrase by itself or a drilldown
        /// search.
        /// </summary>        
        public void TrackHelpSearchPhrase(string phrase)
        {
            if (IsTrackingEnabled == false)
                return;
            
            TrackHelpEvent(ApplicationTrackerCategories.Search, phrase);
            // The phrase is split on spaces and joined with '+'. For example, "red brush" becomes
            // "/search?q=red+brush". It is also sent as a help event first.
            StringList S = new StringList(phrase, StringParseMethod.Space);
            string phrase2 = S.ToString("+");
            TrackPageView("/search?q={0}".Fmt(phrase2));
        }

        /// <summary>
        /// Track a help topic search that returns no results...
        /// 
        /// This could be any search phrase by itself or a drilldown
        /// search.
        /// </summary>        
        public void TrackHelpSearchPhraseWithNoResult(string phrase)
        {
            if (IsTrackingEnabled == false)
                return;
            
            TrackHelpEvent(ApplicationTrackerCategories.SearchWithNoResult, phrase);
            StringList S = new StringList(phrase, StringParseMethod.Space);
            string phrase2 = S.ToString("+");
            TrackPageView("/search_noresults?q={0}".Fmt(phrase2));
        }

        /// <summary>
        /// Track a history search like "s12/01/2010" by itself or as 
        /// a drilldown, or a cookie search
        /// </summary>        
        public void TrackHelpFavoriteSearchPhrase(string phrase)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackHelpEvent(ApplicationTrackerCategories.FavoriteSearchPhrase, phrase);
        }

        /// <summary>
        /// Track the topic of a favorited topic
        /// </summary>        
        public void TrackHelpFavoriteTopic(IUrl topic)
        {
            if (IsTrackingEnabled == false)
                return;
            TrackHelpEvent(ApplicationTrackerCategories.FavoriteTopic, topic.Name);
        }
        #endregion

    }
}
