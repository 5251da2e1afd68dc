/*
 * Holds file extensions parsed from and joined with semicolons, and turns them into wildcard
 * patterns.
 */
using System;
using System.Linq;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
	/// <summary>
	/// ExtensionList implements a list of FileSet extensions
	/// </summary>

    public class ExtensionList : StringList, IExtensionList
    {
        public ExtensionList() : base(StringParseMethod.SemiColon)
        {

        }

        public ExtensionList(string x) : base(x, StringParseMethod.SemiColon)
        {

        }

        /// <summary>
        /// Merges any number of semicolon-separated extension strings into one list through
        /// AddUniqueNoCase, then returns the result joined back into a single string.
        /// </summary>
        public static string Append(params string [] exts)
        {
            var pl = new ExtensionList();
            foreach ( string ext in exts )
            {
                var pl2 = new ExtensionList(ext);
                pl.AddUniqueNoCase(pl2);
            }
            return pl.ToString();
        }

        public bool ContainsExtension(string tmpstr)
        {
            return this.ContainsNoCase(tmpstr);
        }

        /// <summary>
        /// Turns each entry into a pattern and rejoins the patterns with semicolons.
        /// </summary>
        public string ToPatternList()
        {
            var sb = new StringBuilder();
            foreach ( string extension in this )
            {
                if ( sb.Length > 0 )
                {
                    sb.Append(";");
                }
                // An entry with no dot gets a "*." prefix, so "txt;*.doc" becomes "*.txt;*.doc".
                // Entries that already contain a dot are kept unchanged.
                if ( !extension.Contains(".") )
                {
                    sb.Append("*.");
                }
                sb.Append(extension);
            }
            return sb.ToString();
        }

        public static string ToPatternList(string extensionlist)
        {
            return new ExtensionList(extensionlist).ToPatternList();
        }
    }
}
