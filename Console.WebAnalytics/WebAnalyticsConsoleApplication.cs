/*
 * Runs the command-line flow: it reads arguments, may replace the query with an entry from a query
 * file, logs in through DataFeed, downloads a ReportTable for the query and writes it as CSV to
 * the output path. Run returns 0 on success. If login fails it returns -1, and nothing is
 * downloaded or written.
 */
using System;
using BELRIDOR.ConsoleLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.ChartLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace Console.WebAnalytics
{
    public class WebAnalyticsConsoleApplication : ConsoleApplication 
    {
        #region Properties

        public override string Title { get { return "TELDEDOR"; } }

		#endregion

        #region Construction

        public WebAnalyticsConsoleApplication()
		{
		}

		#endregion

        #region Overrides	

		protected override int Run()
		{
            // Verbose output stays on unless a "verbose" argument turns it off.
            this.Verbose = GetBoolArgument("verbose", true);

            LogLine("NorreVel Analytics Command Line Utility v0.0.1");

            string account = GetStringArgument("account", "");
            string password = GetStringArgument("password", "");
            string query = GetStringArgument("query", "ids=ga:PROFILE_ID&dimensions=ga:week,ga:medium&metrics=ga:visits&start-date=2009-01-01&end-date=2009-11-30");
            // Despite its name, queryUrl holds the output file path. It falls back to
            // GoogleAnalytics.csv in the user's documents folder when the argument is missing or
            // empty.
            IUrl queryUrl = GetAbsoluteUrlArgument("outfile"); // Aboslute Windows file path
            if (queryUrl == null || queryUrl.IsEmpty)
            {
                // Reset the path to the default file name
                queryUrl = Url.UserDocumentsPath.AddFile("GoogleAnalytics.csv");
            }

            IUrl queryFileUrl = GetAbsoluteUrlArgument("queryfile"); // Aboslute Windows file path
            // The query file is used only if it exists; otherwise the "query" argument or its
            // default query stays in effect.
            if (queryFileUrl != null && queryFileUrl.DoesFileExist())
            {
                int queryIndex = GetIntArgument("queryindex", 0);
                TraceLine("Reading query from = {0}".Ellipses(), queryFileUrl.ToFileSystemPath());
                string fileContent = FileSystem.Default.ReadString(queryFileUrl);
                StringList queryList = new StringList(fileContent);
                // queryindex (default 0) picks which entry of the file becomes the query, with ""
                // passed as the fallback value.
                query = queryList.TryGetAt(queryIndex, "");
            }

            TraceLine("Google account = {0}", account);
            // A non-empty password is traced as asterisks, never as its value.
            TraceLine("Google password = {0}", string.IsNullOrEmpty(password) ? "" : "********");
            TraceLine("Query = {0}", query);
            TraceLine("Out file = {0}", queryUrl.ToFileSystemPath());

            this.LogLine("Logging in: {0}".Ellipses(), account);
            DataFeed feed = new DataFeed();
            // Login must succeed before any download, so a failure reports the last exception text
            // and stops here.
            if (feed.TryLogin(account, password) == false)
            {
                this.ReportException("Failed to login: {0}".Fmt(feed.LastExceptionString));
                return -1;
            }

            this.LogLine("Downloading data".Ellipses()); 
            ReportTable table = feed.DownloadDataTable(query);

            FileSystem.Default.WriteUrl(table.ToCSV(), queryUrl);
            this.LogLine("Data saved to {0}", queryUrl.ToFileSystemPath());

            // A return of 0 tells the caller the data was saved.
            return 0;
        }

		#endregion
	}
}
