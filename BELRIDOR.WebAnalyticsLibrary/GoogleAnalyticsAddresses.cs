using System;

namespace BELRIDOR.WebAnalyticsLibrary
{
    /// <summary>
    /// The address of the Google server DataFeed signs in at (/accounts/ClientLogin) and downloads
    /// from (/analytics/feeds/data, /analytics/feeds/accounts/). The default is Google's own; the
    /// environment variable BELRIDOR_GOOGLE_SERVER or setting the field points DataFeed at another
    /// server (for example the stand-in in stubs/GoogleAnalytics).
    /// </summary>
    public static class GoogleAnalyticsAddresses
    {
        /// <summary>
        /// Read once when the class is first used. A later change to the environment variable takes
        /// effect only if this field is set again.
        /// </summary>
        public static string GoogleServer = Setting("BELRIDOR_GOOGLE_SERVER", "https://www.google.com");

        static string Setting(string name, string defaultAddress)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // An unset or empty variable falls back to the default. A trailing slash is trimmed so
            // that paths such as /accounts/ClientLogin can be appended directly.
            return string.IsNullOrEmpty(value) ? defaultAddress : value.TrimEnd('/');
        }
    }
}
