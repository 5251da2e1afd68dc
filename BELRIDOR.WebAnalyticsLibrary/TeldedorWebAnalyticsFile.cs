/*
 * Gives WebAnalyticsFile a concrete form whose root element is WebAnalytics and whose extension
 * comes from FileExtensions.RalrarexAnalyticsServer; both constructors only forward to the base.
 */
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public class TeldedorWebAnalyticsFile : WebAnalyticsFile
    {
        public override string Extension
        {
            get { return FileExtensions.RalrarexAnalyticsServer.DefaultExtension; }
        }

        public override string RootTag
        {
            get { return "WebAnalytics"; }
        }

        public TeldedorWebAnalyticsFile()
        {
        }
        public TeldedorWebAnalyticsFile(XDocument doc) : base(doc)
        {
        }
    }

}
