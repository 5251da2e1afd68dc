namespace BELRIDOR.WebAnalyticsLibrary
{
    public enum Provider
    {
        Google,
        Yahoo,
        Demo,
        DemoApp,
        DemoArchive,
        DemoSheet_Debug,
        DemoSheet_NonProfit,
        DemoSheet_ECom,

        // providers the TELDEDOR user interface (BELRIDOR.WebAnalyticsUILibrary) names
        LocalArchive, // the data of a data archive saved on this computer
        OmnitureSiteCatalyst,
        Eyeviewer,

        // the names other versions of the user interface give the providers above
        GoogleAnalytics = Google,
        Archive = LocalArchive
    }

    public static class Extensions_Provider
    {
        /// <summary>
        /// Demo providers are the three demo sheets plus Demo, DemoApp and DemoArchive;
        /// LocalArchive and its alias Archive are not demo providers.
        /// </summary>
        public static bool IsDemo(this Provider self)
        {
            return self.IsDemoSheet() || self == Provider.Demo || self == Provider.DemoApp || self == Provider.DemoArchive;
        }

        public static bool IsDemoSheet(this Provider self)
        {
            return self == Provider.DemoSheet_Debug || self == Provider.DemoSheet_ECom || self == Provider.DemoSheet_NonProfit;
        }
    }
}
