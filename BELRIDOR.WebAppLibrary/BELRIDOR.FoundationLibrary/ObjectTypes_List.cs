namespace BELRIDOR.FoundationLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Linq;
    using System.Windows.Controls;

    #region StringList

    /// <summary>
    /// String List is a more powerful string list than a String Collection or ArrayList. It allows you to load a string list based on different delimiters.
    /// It also has better support for sorting and searching with no case.
    /// </summary>
    /// <remarks>
    /// <para>Choice of string parse methods for initilizing.</para>
    /// </remarks>
    public class StringList : List<string>
    {

        private StringParseMethod _mParseMethod = StringParseMethod.Newlines;
        /// <summary>
        /// The current parse method, which is applied when a new string is assigned
        /// </summary>
        public StringParseMethod ParseMethod
        {
            get { return _mParseMethod; }
            set { _mParseMethod = value; }
        }

        /// <summary>
        /// Initialize an empty string list, with the newline parse method selected
        /// </summary>
        public StringList()
            : this(StringParseMethod.Newlines)
        {
        }
        /// <summary>
        /// Initialize an empty string list, with the specified parse method
        /// </summary>
        /// <param name="meth">The parse method to use</param>
        public StringList(StringParseMethod meth) { ParseMethod = meth; }
        /// <summary>
        /// Create a string list, preallocating space
        /// </summary>
        /// <param name="capacity">The amount of memory to preallocate</param>
        public StringList(int capacity) : base(capacity) { }
        /// <summary>
        /// Initialize based on a string array
        /// </summary>
        /// <param name="a">The string array to load</param>
        public StringList(string[] a)
            : base(a.Length)
        {
            // Null and empty entries are dropped, so Count can end up lower than the capacity
            // reserved from a.Length.
            foreach (String s in a)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    Add(s);
                }
            }
        }
        /// <summary>
        /// Initialize based on a list of strings
        /// </summary>
        /// <param name="list">The list of strings to turn into a string list.</param>
        public StringList(List<String> list)
            : base(list.Count)
        {
            foreach (var v in list)
            {
                if (string.IsNullOrEmpty(v) == false)
                {
                    Add(v);
                }
            }
        }
        /// <summary>
        /// Initialize based on a collection of strings
        /// </summary>
        /// <param name="list">The collection containing the strings to load</param>
        public StringList(IEnumerable< String> list)
            : base(list.Count())
        {
            foreach (var v in list)
            {
                if (string.IsNullOrEmpty(v) == false)
                {
                    Add(v);
                }
            }
        }
        /// <summary>
        /// Initialize based on a collection of strings, applying a parse methods 
        /// </summary>
        /// <param name="list">The collection containing the strings</param>
        /// <param name="m">The parse method to use.</param>
        public StringList(IEnumerable<String> list, StringParseMethod m)
            : base(list != null ? list.Count() : 16)
        {
            ParseMethod = m;
            if (list != null)
            {
                foreach (String s in list)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        Add(s);
                    }
                }
            }
        }
        /// <summary>
        /// Create a string list containing semi colon separated list of string
        /// </summary>
        /// <param name="pstr">The semicolon delimited string to load</param>
        public StringList(String pstr)
        {
            // default to semicolon
            ParseMethod = StringParseMethod.SemiColon;
            // Reloads through Load, which clears the list first. A null string leaves the list
            // empty.
            Load(pstr, ParseMethod);
        }

        /// <summary>
        /// Create a string list based on a delimited string
        /// </summary>
        /// <param name="pstr">The string to load</param>
        /// <param name="meth">The parse method to use</param>
        public StringList(String pstr, StringParseMethod meth)
        {
            ParseMethod = meth;
            Load(pstr, ParseMethod);
        }

        #region Loading

        /// <summary>
        /// Load a string based on a specified parse method (SemiColon, comma, space, etc..)
        /// </summary>
        /// <param name="pstr">The string to load.</param>
        /// <param name="method">The delimiter mode to use.</param>
        protected void Load(String pstr, StringParseMethod method)
        {
            // always create a new list, no matter what
            this.Clear();

            // no string, leave an empty list
            if (pstr.IsNull()) return;

            char[] del = "\n\r".ToCharArray();
            if (method == StringParseMethod.Underline)
            {
                del = "_".ToCharArray();
            }
            else if (method == StringParseMethod.Space)
            {
                del = " ".ToCharArray();
            }
            else if (method == StringParseMethod.Hyphen)
            {
                del = "-".ToCharArray();
            }
            else if (method == StringParseMethod.SemiColon)
            {
                del = ";".ToCharArray();
            }
            else if (method == StringParseMethod.EqualSign)
            {
                del = "=".ToCharArray();
            }
            else if (method == StringParseMethod.Colon)
            {
                del = ":".ToCharArray();
            }
            else if (method == StringParseMethod.Comma)
            {
                del = ",".ToCharArray();
            }
            else if (method == StringParseMethod.Dot)
            {
                del = ".".ToCharArray();
            }
            else if (method == StringParseMethod.Pipe)
            {
                del = "|".ToCharArray();
            }
            else if (method == StringParseMethod.Ampersand)
            {
                del = "&".ToCharArray();
            }
            else if (method == StringParseMethod.UrlQuery)
            {
                del = "&".ToCharArray();
            }
            else if (method == StringParseMethod.Path)
            {
                // Path splits on both slash kinds, but ToString(Path) joins with "/" only, so a
                // round trip turns @"a\b/c" into "a/b/c".
                del = @"\/".ToCharArray();
            }
            else if (method == StringParseMethod.FileSystemPath)
            {
                del = @"\".ToCharArray();
            }
            else if (method == StringParseMethod.UrlPath)
            {
                del = @"/".ToCharArray();
            }
            else if (method == StringParseMethod.Tabs)
            {
                del = "\t".ToCharArray();
            }

            // The escaped and keyword methods split on their own delimiter and never use del.
            // IndexKeywordList parses like EscapedSemiColon, and IndexKeyword parses as an escaped
            // colon list.
            if (method == StringParseMethod.EscapedSemiColon)
            {
                LoadEscaped(pstr, ";", false);
                return;
            }
            // escaped equal sign list
            else if (method == StringParseMethod.EscapedEqualSign)
            {
                LoadEscaped(pstr, "=", false);
                return;
            }
            // escaped comma list
            else if (method == StringParseMethod.EscapedComma)
            {
                LoadEscaped(pstr, ",", false);
                return;
            }
            // escaped ampersand list
            else if (method == StringParseMethod.EscapedAmpersand)
            {
                LoadEscaped(pstr, "&", false);
                return;
            }
            // escaped pipe list
            else if (method == StringParseMethod.EscapedPipe)
            {
                LoadEscaped(pstr, "|", false);
                return;
            }
            // escaped pipe list, empty elements allowed
            else if (method == StringParseMethod.EscapedPipeAllowEmpty)
            {
                LoadEscaped(pstr, "|", true);
                return;
            }
            // keyword list
            else if (method == StringParseMethod.IndexKeywordList)
            {
                LoadEscaped(pstr, ";", false);
                return;
            }
            // index keyword
            else if (method == StringParseMethod.IndexKeyword)
            {
                LoadEscaped(pstr, ":", false);
                return;
            }
            else
                if (method == StringParseMethod.Newlines
                    || method == StringParseMethod.NewlinesAllowEmpty)
                {
                    // Without AllowEmpty, every empty line is skipped. Lines are kept untrimmed.
                    bool AllowEmptyLines = (method == StringParseMethod.NewlinesAllowEmpty);
                    // reading from string
                    StringReader sr = new StringReader(pstr);
                    try
                    {
                        String prev = null;
                        // gather lines
                        while (true)
                        {
                            int c = sr.Peek();
                            // end?
                            if (c == -1) return;
                            // line feed
                            if (c == '\n')
                            {
                                // After an LF break, c still holds '\n', so the gather loop below
                                // ends at once and yields an empty line for that break; a CR alone
                                // re-peeks instead and goes straight on to the next text. The
                                // AllowEmpty lookahead further down tells these break-only passes
                                // apart from real blank lines.
                                sr.Read();
                            }
                            // carriage return
                            else if (c == '\r')
                            {
                                sr.Read();

                                // carriage return followed by line feed
                                c = sr.Peek();
                                if (c == '\n')
                                {
                                    sr.Read();
                                }
                            }
                            // gather the string

                            StringBuilder sb = new StringBuilder(128);
                            while (c != -1 && c != '\r' && c != '\n')
                            {
                                sb.Append((char)sr.Read());
                                c = sr.Peek();
                            }

                            String line = sb.ToString();
                            if (this.Count > 0) prev = this[Count - 1] as String;

                            if (!string.IsNullOrEmpty(line))
                            {
                                Add(line);
                            }
                            else
                            {

                                if (AllowEmptyLines)
                                {
                                    // prev stays null until the first item is added, so blank
                                    // lines before any text are always kept: "\nb" gives "", "b".
                                    if (prev.IsNull())
                                    {
                                        this.Add(line);
                                    }
                                    else
                                    {
                                        // end of file, or only 1 empty line left
                                        if (sr.Peek() == -1 || sr.Peek() == '\r' || sr.Peek() == '\n')
                                        {
                                            this.Add(line);

                                            if (sr.Peek() == '\n')
                                            {
                                                sr.Read();
                                            }

                                            // windows
                                            if (sr.Peek() == '\r')
                                            {
                                                sr.Read();
                                                if (sr.Peek() == '\n')
                                                {
                                                    sr.Read();
                                                }
                                            }

                                        }
                                    }
                                }
                            
                            }
                        }
                    }
                    finally
                    {
                        if (sr != null) sr.Dispose();
                    }
                } else
            // parse whitespace
                if (method == StringParseMethod.WhiteSpace
                    || method == StringParseMethod.WhiteSpaceAllowStrings)
                {
                    bool allowStrings = (method == StringParseMethod.WhiteSpaceAllowStrings);

                    // reading from string
                    StringReader sr = new StringReader(pstr);
                    try
                    {
                        // gather lines
                        for (; ; )
                        {
                            int c = sr.Peek();
                            // end?
                            if (c == -1) return;
                            while (c != -1 && Char.IsWhiteSpace((Char)c))
                            {
                                sr.Read();
                                c = sr.Peek();
                            }

                            if (c == -1) return;


                            // allow quoted strings
                            if (allowStrings)
                            {
                                if (c == '"')
                                {
                                    String quoted = ReadString(sr, (char)c, true);                                    
                                    
                                    Add(quoted);
                                    continue;
                                }
                                else if (c == '\'')
                                {
                                    String quoted = ReadString(sr, (char)c, true);
                                    Add(quoted);
                                    continue;
                                }
                            }

                            // gather the string
                            StringBuilder sb = new StringBuilder(128);
                            while (c != -1 && !Char.IsWhiteSpace((Char)c))
                            {
                                sb.Append((Char)sr.Read());
                                c = sr.Peek();
                            }

                            string line = sb.ToString().Trim();

                            if (!string.IsNullOrEmpty(line))
                            {
                                Add(line);
                            }


                        }
                    }
                    finally
                    {
                        if (sr != null) sr.Dispose();
                    }

                }

            // load with the splitter function
            string[] l = pstr.Split(del);
            foreach (string s in l)
            {
                String strout = s.Trim();
                this.Add(strout);
            }

        }

        /// <summary>
        /// Initialize list, and use escaping to allow internal [pstr] in text
        /// </summary>
        /// <param name="pstr">The list string being loaded</param>
        /// <param name="ch">List Delimiter to use</param>
        /// <param name="allowEmpty">Allow empty elements in the list</param>
        protected String LoadEscaped(String pstr, String ch, bool allowEmpty)
        {
            // protect escaped characters
            pstr = pstr.Replace(@"\" + ch, "{$$$...$$$}");

            // perform the load
            string[] l = pstr.Split(ch.ToCharArray());

            foreach (string s in l)
            {
                String strout = s.Trim();
                strout = strout.Replace("{$$$...$$$}", ch);
                // Pieces are trimmed before the empty check, so " ; " with allowEmpty false adds
                // nothing.
                if (allowEmpty || !string.IsNullOrEmpty(strout))
                {
                    this.Add(strout);
                }

            }
            // Returns the input with the placeholder still in place, not the loaded items. The
            // calls in Load discard it.
            return pstr;
        }


        /// <summary>
        /// Read a c-style quoted string from a stream
        /// </summary>
        /// <param name="sr">The stream to read from</param>
        /// <param name="stringEnd">The character that delimits the end of the string</param>
        /// <returns>The string read, excluding the end and beginning quote.</returns>
        /// <remarks>
        /// <para>It is assumed that the next character to read is the opening quote, and this function will 
        /// continue to read until the matching closing quote is found. This function handles 
        /// escaped characters inside the string.</para>
        /// </remarks>
        protected String ReadString(StringReader sr, char stringEnd, bool allowEscapeChars)
        {
            StringBuilder sb = new StringBuilder(128);
            // Discards the opening quote, so the caller must leave the reader positioned on it
            // (Peek, not Read). An unterminated string reads to the end of input.
            sr.Read();
            while (true)
            {
                int c = sr.Read();
                if (c == -1) break;
                if (c == stringEnd) break;
                if (allowEscapeChars && c == '\\') c = sr.Read();
                sb.Append((Char)c);
            }
            return sb.ToString();
        }
        #endregion


        #region Data Access

        /// <summary>
        /// Returns the integer value or default, if the value doesn't exist or cannot be parsed
        /// </summary>
        /// <param name="i">The zero-based index of the string to parse as an int</param>
        /// <param name="def">The default value to return, if the string can't be parsed</param>
        /// <returns>Integer value or the default</returns>
        public int GetIntAt(int i, int def)
        {
            // Negative or too-large indexes return def instead of throwing.
            if (i < 0) return def;
            if (i >= this.Count) return def;
            return Value.GetIntValue(this[i], def);
        }
        /// <summary>
        /// Try to get a string from the list. If it doesn't exist or the index is out 
        /// of range then the def string is returned.
        /// </summary>
        /// <param name="i">The zero-based index of the string to retrieve</param>
        /// <param name="defv">The value to return if the string does not exist</param>
        /// <returns>The string at index [i] or [defv]</returns>
        public string TryGetAt(int i, string defv)
        {
            if (i < 0) return defv;
            if (i >= this.Count) return defv;
            return this[i];
        }
        #endregion


        #region Case Insensitive Searching

        /// <summary>
        /// Does the string list contain [str] as case insensitive
        /// </summary>
        /// <param name="str">The string to search for</param>
        /// <returns>True, if [str] exists in the list, false otherwise</returns>
        public bool ContainsNoCase(string str)
        {
            return IndexNoCase(str) >= 0;
        }
        /// <summary>
        /// Return index of a case insensitive string
        /// </summary>
        /// <param name="str">The string to search for</param>
        /// <returns>The zero-based index where [str] was found, or -1 if it does not exist</returns>
        public int IndexNoCase(string str)
        {
            int i = 0;
            foreach (String s in this)
            {
                if (s.EqualsIgnoreCase(str))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        #endregion

        #region Set Operations

        /// <summary>
        /// Add strings from [other] that don't already exist in this list
        /// </summary>
        /// <param name="other">The collection to add string from</param>
        /// <remarks>
        /// <para>This function checks each string in [other] and only adds it
        /// if it does not exist already. Case matters.</para>
        /// </remarks>
        public void AddUnique(IEnumerable<string> other)
        {
            if (other != null)
            {
                foreach (String s in other)
                {
                    this.AddUnique(s);
                }
            }
        }
        /// <summary>
        /// Add string if it doesn't exist already
        /// </summary>
        /// <param name="str">The string to add to the list, if it doesn't exist</param>
        /// <returns>True, if [str] was added</returns>
        public bool AddUnique(string str)
        {
            if (str.IsNull()) return false;

            // List.IndexOf uses the default string equality, which is exact and case-sensitive:
            // "A" and "a" are both kept. Each call scans the whole list.
            if (this.IndexOf(str) == -1)
            {
                this.Add(str);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add string from [other], but only if they don't exist already. Case is ignored
        /// </summary>
        /// <param name="other">The list of strings to add</param>
        public void AddUniqueNoCase(IEnumerable<string> other)
        {
            if (other != null)
            {
                foreach (String s in other)
                {
                    this.AddUniqueNoCase(s);
                }
            }
        }
        /// <summary>
        /// Add string only if it doesn't exist already
        /// </summary>
        /// <param name="str">The string to add to the list, if it doesn't exist</param>
        /// <returns>True, if [str] was added</returns>
        public bool AddUniqueNoCase(string str)
        {
            if (!str.IsNull())
            {
                // The first spelling wins: with "Gif" present, "GIF" is not added.
                if (IndexNoCase(str) == -1)
                {
                    this.Add(str);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Convert

        /// <summary>
        /// Convert the string list into a delimited string
        /// </summary>
        /// <param name="m">Type of delimiters</param>
        /// <returns>A string containing the string list and the associated delimiters</returns>
        public string ToString(StringParseMethod m)
        {
            StringBuilder sb = new StringBuilder(256);
            foreach (String v in this)
            {
                string t = v;

                // The separator is written only once output exists. Leading empty items therefore
                // vanish: "", "a" with Comma gives "a", not ",a".
                if (sb.Length > 0)
                {
                    if (m == StringParseMethod.Newlines || m == StringParseMethod.NewlinesAllowEmpty)
                    {
                        sb.AppendLine();
                    }
                    else
                        if (m == StringParseMethod.Comma || m == StringParseMethod.EscapedComma)
                        {
                            sb.Append(",");
                        }
                        else
                            if (m == StringParseMethod.Space)
                            {
                                sb.Append(" ");
                            }
                            else
                                if (m == StringParseMethod.EqualSign || m == StringParseMethod.EscapedEqualSign)
                                {
                                    sb.Append("=");
                                }
                                else
                                    if (m == StringParseMethod.SemiColon || m == StringParseMethod.EscapedSemiColon)
                                    {
                                        sb.Append(";");
                                    }
                                    else
                                        if (m == StringParseMethod.Pipe || m == StringParseMethod.EscapedPipe || m == StringParseMethod.EscapedPipeAllowEmpty)
                                        {
                                            sb.Append("|");
                                        }
                                        else
                                            if (m == StringParseMethod.Tabs)
                                            {
                                                sb.Append("\t");
                                            }
                                            else
                                                if (m == StringParseMethod.Path)
                                                {
                                                    sb.Append("/");
                                                }
                                                else
                                                    if (m == StringParseMethod.UrlPath)
                                                    {
                                                        sb.Append("/");
                                                    }
                                                    else
                                                        if (m == StringParseMethod.FileSystemPath)
                                                        {
                                                            sb.Append(@"\");
                                                        }
                                                        else
                                                            if (m == StringParseMethod.Hyphen)
                                                            {
                                                                sb.Append("-");
                                                            }
                                                            else if (m == StringParseMethod.Colon || m == StringParseMethod.IndexKeyword)
                                                            {
                                                                sb.Append(":");
                                                            }
                                                            else if (m == StringParseMethod.Dot)
                                                            {
                                                                sb.Append(".");
                                                            }
                                                            else if (m == StringParseMethod.Underline)
                                                            {
                                                                sb.Append("_");
                                                            }
                                                            else if (m == StringParseMethod.Ampersand || m == StringParseMethod.UrlQuery || m == StringParseMethod.EscapedAmpersand)
                                                            {
                                                                sb.Append("&");
                                                            }
                                                            else if (m == StringParseMethod.IndexKeywordList)
                                                            {
                                                                sb.Append(";");
                                                            }
                                                            else if (m == StringParseMethod.WhiteSpace || m == StringParseMethod.WhiteSpaceAllowStrings)
                                                            {
                                                                sb.Append(" ");
                                                            }
                                                            else if (m == StringParseMethod.None)
                                                            {
                                                            }
                                                            else
                                                            {
                                                                // Reached only when a separator is due, so a method
                                                                // not handled here does not throw for a list that
                                                                // yields at most one non-empty piece.
                                                                throw new NotImplementedException();
                                                            }
                }
                // build it based on the parse type

                if (m == StringParseMethod.EscapedSemiColon)
                {
                    t = t.Replace(";", @"\;");
                }
                else if (m == StringParseMethod.EscapedPipe || m == StringParseMethod.EscapedPipeAllowEmpty)
                {
                    t = t.Replace("|", @"\|");
                }
                else if (m == StringParseMethod.EscapedComma)
                {
                    t = t.Replace(",", @"\,");
                }
                else if (m == StringParseMethod.EscapedEqualSign)
                {
                    t = t.Replace("=", @"\=");
                }
                sb.Append(t);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Return a delimited string, or a default value if the list is empty
        /// </summary>
        /// <param name="del">Delimiter string</param>
        /// <param name="defIfEmpty">Value to return if the list is empty</param>
        /// <returns>A string of the items in the list delimited by the delimiter string</returns>
        public string ToString(string del, string defIfEmpty)
        {
            // An empty list returns defIfEmpty. A list holding only empty strings is not empty and
            // returns "".
            if (this.Count == 0) return defIfEmpty;
            return ToString(del);
        }
        /// <summary>
        /// Return a character separated list of the items in the list
        /// </summary>
        /// <param name="del">

        ///  Delimiter string, The following special delimiters are supported:
        ///  <para>quoted-comma - Delimits the items with a like quoted-comma-space.</para>
        /// 
        ///  </param>
        /// <returns>A string of the items in the list delimited by the delimiter string</returns>
        public string ToString(String del)
        {
            StringBuilder sb = new StringBuilder(256);
            foreach (String v in this)
            {
                string t = v;
                // quoted-comma quotes every item and separates with ", ". A null del writes no
                // separator, so the items run together.
                if (del == "quoted-comma")
                {
                    t = t.Quote();
                }

                if (sb.Length > 0)
                {
                    if (del != null)
                    {
                        if (del == "quoted-comma")
                        {
                            sb.Append(", ");
                        }
                        else
                        {
                            sb.Append(del);
                        }
                    }
                }
                sb.Append(t);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Delimit with the parse method
        /// </summary>
        /// <returns>The list delimited according to the current parse method</returns>
        public override String ToString()
        {
            // Lists built from arrays, lists, enumerables or a capacity keep the field default,
            // Newlines. The single-string constructor uses SemiColon.
            return ToString(this.ParseMethod);
        }

        #endregion

        #region Modification

        /// <summary>
        /// Replace all instances of a specified string in the list
        /// </summary>
        /// <param name="old">The string to replace</param>
        /// <param name="newv">The replacement string</param>
        /// <returns>The number of strings replaced</returns>
        public int ReplaceAll(string old, string newv)
        {
            // Returns 0 when old equals newv even if matches exist, so the count is the number of
            // changed items, not the number of matches.
            if (old == newv) return 0;
            int count = 0;
            for (int x = 0; x < Count; x++)
            {
                if (this[x] == old)
                {
                    this[x] = newv;
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Remove all instances of a specified string from the list
        /// </summary>
        /// <param name="str">The string to remove</param>
        /// <returns>The number of strings removed</returns>
        public int RemoveAll(string str)
        {
            int rr = 0;
            int ii = Count;
            int count = 0;
            // Walks backwards so RemoveAt does not shift items that are still to be visited. The
            // comparison is an exact, case-sensitive match.
            for (rr = ii - 1; rr >= 0; rr--)
            {
                if (this[rr] == str)
                {
                    this.RemoveAt(rr);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Perform a subtraction between two strings.
        /// </summary>
        /// <param name="list">The list to subtract from this list</param>
        /// <returns>This list minus the items from the [list] parameter</returns>
        /// <remarks>
        /// <para>This function performs a simple subtraction. This comparison is a case sensitive 
        /// exact match. No wildcard matching is performed. The items are not sorted, but the original
        /// order is preserved.</para>
        /// </remarks>
        public StringList Subtract(IEnumerable<String> list)
        {
            // Works on a copy, so this list is left unchanged. A null list throws in the loop
            // below.
            StringList returnlist = this.Clone();

            foreach (String v in list)
            {
                returnlist.RemoveAll(v);
            }

            return returnlist;
        }
        /// <summary>
        /// Trim the leading and trailing whitespace from every string in the list
        /// </summary>
        public void TrimAll()
        {
            for (int x = 0; x < Count; x++)
            {
                this[x] = this[x].Trim();
            }
        }
        #endregion

        #region Static Functions

        public static string TryGet(StringParseMethod method, string src, int idx, string defV)
        {
            // Parses the whole source string on every call. An index outside the parsed items
            // returns defV.
            StringList l = new StringList(src, method);
            return l.TryGetAt(idx, defV);
        }
        public static int TryGetInt(StringParseMethod method, string src, int idx, int defV)
        {
            // An index out of range passes an empty string to Value.GetIntValue together with
            // defV.
            string x = TryGet(method, src, idx, "");
            return Value.GetIntValue(x, defV);
        }

        #endregion

        #region Clone

        /// <summary>
        /// Create's an independent deep copy of the list
        /// </summary>
        /// <returns>A copy of the list, disconnected from the original</returns>
        public StringList Clone()
        {
            // The strings themselves are shared, which is fine because they are immutable.
            // ParseMethod is carried over, so ToString() on the copy gives the same output.
            StringList copy = new StringList(ParseMethod);
            copy.AddRange(this);
            return copy;
        }
        #endregion

    }

    #endregion

    #region ExtensionList

    /// <summary>
    /// A special stringlist that contains filename extensions and their related routines
    /// </summary>
    public class ExtensionList : StringList, IExtensionList
    {
        /// <summary>
        /// Initializes an empty extension list
        /// </summary>
        public ExtensionList() : base(StringParseMethod.SemiColon) { }
        /// <summary>
        /// Initializes an extension list with the specified names
        /// </summary>
        /// <param name="x">A semicolon delimited list of extensions</param>
        public ExtensionList(String x) : base(x, StringParseMethod.SemiColon) { }
        /// <summary>
        /// Combine lists, deleting duplicates
        /// </summary>
        /// <param name="exts">The semicolon delimited extension lists to combine</param>
        /// <returns>A semicolon delimited string of the combined extensions, without duplicates</returns>

        public static String Append(params string[] exts)
        {
            // Each argument is parsed as its own semicolon list, and duplicates across all of them
            // are dropped ignoring case. Append("gif;JPG", "jpg;png") gives "gif;JPG;png".
            ExtensionList list = new ExtensionList();
            foreach( string s in exts )
            {
                ExtensionList elist = new ExtensionList(s);
                list.AddUniqueNoCase(elist);
            }

            return list.ToString();
        }

        /// <summary>
        /// Case insensitive check to see if an extension is in the list
        /// </summary>
        /// <param name="tmpstr">The extension to look for</param>
        /// <returns>True, if [tmpstr] is in the list, false otherwise</returns>
        public bool ContainsExtension(String tmpstr)
        {
            return ContainsNoCase( tmpstr);
        }

        /// <summary>
        /// Convert this extension list to a common pattern match list
        /// </summary>
        /// <returns>A list of patterns to match (something like *.gif;*.jpg etc..)</returns>
        public string ToPatternList()
        {
            StringBuilder sb = new StringBuilder();
            foreach (String v in this)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                // Any entry holding a dot is copied unchanged. "gif;*.jpg;.png" gives
                // "*.gif;*.jpg;.png".
                if (!v.Contains("."))
                {
                    sb.Append("*.");
                }
                sb.Append(v);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Convert an extension string to a pattern match list.
        /// </summary>
        /// <param name="extensionlist">A semi-colon delimited sting list of extensions</param>
        /// <returns>A string list of extensions to match</returns>
        public static string ToPatternList(string extensionlist)
        {
            return new ExtensionList(extensionlist).ToPatternList();
        }

    }
    #endregion


}
