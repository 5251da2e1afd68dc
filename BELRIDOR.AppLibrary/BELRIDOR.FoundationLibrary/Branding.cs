/*
 * Holds the current brand and manufacturer in static properties and offers mapping hooks for
 * extensions, text and URLs. MapExtensionList and MapUrl both go through MapExtension. As shown,
 * MapExtension and MapToBrandedString return their input, so the list and URL mappers give back
 * equivalent values. Because all state is static, every caller in the process sees the same Name
 * and Company.
 */
using System.Windows;

namespace BELRIDOR.FoundationLibrary
{
    #region Main

    public abstract class Branding
    {
        #region Properties

        public static Brand Name
        {
            get;
            set;
        }

        public static Manufacturer Company
        {
            get;
            set;
        }

        public static bool IsAnalytics
        {
            get
            {
                // Only the three Analytics brands count; any other value of Name, including the
                // enum's default, returns false.
                switch (Name)
                {
                    case Brand.Analytics:
                    case Brand.Analytics4Edu:
                    case Brand.Analytics4Enterprise:
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region Methods

        public static string MapExtension(string ext)
        {
            return ext;
        }

        public static string MapExtensionList(string ext)
        {
            // The semicolon parse trims each token and keeps empty ones, so "pdf; doc" becomes
            // "pdf;doc" after the tokens are mapped and joined again with ";".
            StringList src = new StringList(ext, StringParseMethod.SemiColon);
            StringList ret = new StringList(StringParseMethod.SemiColon);
            foreach (string s in src)
            {
                ret.Add(Branding.MapExtension(s));
            }
            return ret.ToString();
        }

        public static string MapToBrandedString(string text)
        {
            return text;
        }

        public static IUrl MapUrl(IUrl src)
        {
            string ext = Branding.MapExtension(src.Extension);
            // Returns the same IUrl instance when the extension does not change, so no new URL
            // object is built.
            if (ext == src.Extension) return src;
            return src.ToExtension(ext);
        }

        #endregion
    }

    #endregion
}
