/*
 * Holds the name string for the generated reports pane.
 */
namespace BELRIDOR.WebAnalyticsUILibrary
{
    public abstract class WebAnalyticsPaneNames
    {
        public static string GeneratedReportsPaneName { get { return "GeneratedReports"; } }
    }
}
