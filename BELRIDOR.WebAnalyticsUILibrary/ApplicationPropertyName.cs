namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// Names of editor properties the pages write through PropertyBag.Write (a name is the sync
    /// path with '_' for '/': XmlFile_Background is XmlFile/Background).
    /// </summary>
    public static class ApplicationPropertyName
    {
        /// <summary>The background colour of the report (AdvancedSettingsDialogPage).</summary>
        public const string XmlFile_Background = "XmlFile_Background";
    }
}
