/*
 * A List<string> that can be filled by parsing one string with a StringParseMethod and joined back
 * into one string with a separator chosen by a method. The method given to the constructor is
 * stored in ParseMethod; Load uses it once, and the parameterless ToString uses it again. Load
 * first strips the NoTrim and NoQuotes flag bits. It then sends the input either to a dedicated
 * reader (tabs, extension filters, dotted names, CSV, escaped separators, lines, white space) or
 * to a plain character split that keeps empty tokens. The constructors that take collections skip
 * null and empty entries, while Clone and the plain split keep them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.FoundationLibrary
{
    public class StringList : List<string>
    {
        /// <summary>
        /// Backing field for ParseMethod; changing it later does not reparse the list, it only
        /// changes the separator used by ToString().
        /// </summary>
        private StringParseMethod _mParseMethod;

        /// <summary>
        /// Removes all occurences of str. Returns the number of entries removed.
        /// </summary>
        public int RemoveAll(string str)
        {
            int i = 0;
            var n = Count;
            var ret = 0;
            // Walks backwards so that RemoveAt never shifts an index not yet visited. Matching
            // uses ordinal ==, so for ["a","b","a"] removing "a" returns 2 and leaves ["b"].
            for (i = n - 1; i >= 0; i--)
            {
                if (this[i] == str)
                {
                    RemoveAt(i);
                    ret++;
                }
            }
            return ret;
        }

        public StringList Subtract(IEnumerable<string> list)
        {
            // Works on a clone, so this list is unchanged. Every occurrence of each item is
            // removed, so ["a","a","b"] minus ["a"] gives ["b"].
            StringList ret = this.Clone();
            foreach (string s in list)
            {
                ret.RemoveAll(s);
            }
            return ret;
        }

        public void TrimAll()
        {
            // Replaces each entry in place; a null entry makes Trim throw NullReferenceException.
            for (int i = 0; i < this.Count; i++)
            {
                this[i] = this[i].Trim();
            }
        }

        protected void Load(string pstr, StringParseMethod method)
        {
            // Clearing first makes Load replace the contents rather than append to them.
            this.Clear();

            // When pstr.IsNull() is true the list is left empty.
            if (pstr.IsNull()) return;

            // NoTrim and NoQuotes are flag bits that can be combined with a base method; for
            // example, SemiColon|NoTrim gives noTrim = true.
            bool noTrim = (method & StringParseMethod.NoTrim) != 0;
            bool noQuotes = (method & StringParseMethod.NoQuotes) != 0;
            // Clears the flag bits so that the equality tests below see only the base method.
            // NoTrim is honoured only by the tab branch and the plain split; NoQuotes is honoured
            // only by the tab branch.
            method &= ~(StringParseMethod.NoTrim | StringParseMethod.NoQuotes);

            if (method == StringParseMethod.UnescapedCSharp)
            {
                // Tab separated tokens, taken as they are (backslashes are not escapes).
                foreach (string s in pstr.Split('\t'))
                {
                    string val = noTrim ? s : s.Trim();
                    // Removes one pair of surrounding double quotes, and only when both ends are
                    // quotes and there are at least 2 characters: "\"ab\"" becomes ab.
                    if (noQuotes && val.Length >= 2 && val[0] == '"' && val[val.Length - 1] == '"') val = val.Substring(1, val.Length - 2);
                    this.Add(val);
                }
                return;
            }

            if (method == StringParseMethod.ExtensionsFilter)
            {
                // File extensions such as "pdf, .doc; *.xls": separated by commas, semicolons or white space.
                foreach (string s in pstr.Split(new[] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Leading asterisks go first and then leading dots, so "*.xls" becomes "xls".
                    // Tokens that become empty, such as "*" or ".", are dropped; "pdf, .doc;
                    // *.xls" gives [pdf, doc, xls].
                    string val = s.TrimStart('*').TrimStart('.');
                    if (val.Length > 0) this.Add(val);
                }
                return;
            }

            if (method == StringParseMethod.UseSubstringsDiscardEmptyEntries)
            {
                // Splits on dots and drops empty parts without trimming: "a..b." gives [a, b].
                this.AddRange(pstr.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries));
                return;
            }

            if (method == StringParseMethod.CSV || method == StringParseMethod.SplitOnCommaQuoted)
            {
                // Both methods use the quoted-field reader, so separators inside double quotes
                // stay in the value.
                ParseCSVLine(pstr);
                return;
            }

            // The separator set is used only by the plain split at the end. With the default
            // "\n\r", "a\r\nb" splits into [a, "", b] because both characters are separators and
            // empty parts are kept. Path splits on both slashes, but ToString writes '/' between
            // entries, so "a\b" comes back as "a/b".
            char[] CR_NL = "\n\r".ToCharArray();
            if (method == StringParseMethod.Underline) CR_NL = "_".ToCharArray();
            else if (method == StringParseMethod.Space) CR_NL = " ".ToCharArray();
            else if (method == StringParseMethod.Hyphen) CR_NL = "-".ToCharArray();
            else if (method == StringParseMethod.SemiColon || method == StringParseMethod.SemicolonStrict) CR_NL = ";".ToCharArray();
            else if (method == StringParseMethod.EqualSign) CR_NL = "=".ToCharArray();
            else if (method == StringParseMethod.Colon) CR_NL = ":".ToCharArray();
            else if (method == StringParseMethod.Comma || method == StringParseMethod.CommaSeparated) CR_NL = ",".ToCharArray();
            else if (method == StringParseMethod.Dot) CR_NL = ".".ToCharArray();
            else if (method == StringParseMethod.Pipe || method == StringParseMethod.SimpleSplit) CR_NL = "|".ToCharArray();
            else if (method == StringParseMethod.TrimTokens) CR_NL = ",".ToCharArray();

            else if (method == StringParseMethod.Ampersand) CR_NL = "&".ToCharArray();
            else if (method == StringParseMethod.UrlQuery || method == StringParseMethod.QueryString) CR_NL = "&".ToCharArray();

            else if (method == StringParseMethod.Path) CR_NL = "\\/".ToCharArray();
            else if (method == StringParseMethod.FileSystemPath) CR_NL = "\\".ToCharArray();
            else if (method == StringParseMethod.UrlPath) CR_NL = "/".ToCharArray();

            else if (method == StringParseMethod.Tabs) CR_NL = "\t".ToCharArray();

            // The escaped methods treat a backslash before the separator as a literal separator.
            // IndexKeywordList and IndexKeyword use the same reader with ";" and ":". Values are
            // trimmed, and empty values are dropped except for EscapedPipeAllowEmpty.
            if (method == StringParseMethod.EscapedSemiColon)
            {
                this.LoadEscaped(pstr, ";", false);
                return;
            }

            else if (method == StringParseMethod.EscapedEqualSign)
            {
                this.LoadEscaped(pstr, "=", false);
                return;
            }

            else if (method == StringParseMethod.EscapedComma)
            {
                this.LoadEscaped(pstr, ",", false);
                return;
            }

            else if (method == StringParseMethod.EscapedAmpersand)
            {
                this.LoadEscaped(pstr, "&", false);
                return;
            }
            else if (method == StringParseMethod.EscapedPipe)
            {
                this.LoadEscaped(pstr, "|", false);
                return;
            }
            else if (method == StringParseMethod.EscapedPipeAllowEmpty)
            {
                this.LoadEscaped(pstr, "|", true);
                return;
            }

            else if (method == StringParseMethod.IndexKeywordList)
            {
                this.LoadEscaped(pstr, ";", false);
                return;
            }

            else if (method == StringParseMethod.IndexKeyword)
            {
                this.LoadEscaped(pstr, ":", false);
                return;
            }

            else if (method == StringParseMethod.Newlines || method == StringParseMethod.NewlinesAllowEmpty
                || method == StringParseMethod.Column || method == StringParseMethod.NewLineSeparated)
            {
                // Reads line by line, accepting "\n", "\r\n" or a lone "\r" as a break. Empty
                // lines are dropped unless NewlinesAllowEmpty is used.
                bool allowEmpty = (method == StringParseMethod.NewlinesAllowEmpty);
                using (StringReader sr = new StringReader(pstr))
                {
                    string last2 = null;
                    do
                    {
                        // After a break is consumed, ch is not refreshed, so the reader below sees
                        // a break character and gives an empty val on this pass. The next line is
                        // read on the following pass, which is why separators come through here as
                        // empty values.
                        int ch = sr.Peek();
                        if (ch == -1) return;
                        if (ch == '\n') sr.Read();
                        else if (ch == '\r')
                        {
                            sr.Read();
                            ch = sr.Peek();
                            if (ch == '\n') sr.Read();
                        }


                        StringBuilder sbx = new StringBuilder(128);
                        while (ch != -1 && ch != '\r' && ch != '\n')
                        {
                            sbx.Append((char)sr.Read());
                            ch = sr.Peek();
                        }

                        string val = sbx.ToString();
                        // last2 is the entry added most recently, including an empty one; it stays
                        // null until something is added.
                        if (this.Count > 0) last2 = this[this.Count - 1];
                        if (!string.IsNullOrEmpty(val))
                        {
                            this.Add(val); 
                        }
                        else if (allowEmpty)
                        {
                            // When a line follows directly, the empty value made just by consuming
                            // a break is skipped. When another break follows, it is stored once
                            // and that break is consumed. For example, "a\n\nb" gives [a, "", b].
                            if (last2.IsNull() == false && sr.Peek() != -1)
                            {
                                if (sr.Peek() != '\r' && sr.Peek() != '\n') continue;        // skip only one empty entry
                            }
                            this.Add(val);
                            if (sr.Peek() == '\r')
                            {
                                sr.Read();
                                if (sr.Peek() == '\n') sr.Read();
                            }
                            else if (sr.Peek() == '\n') sr.Read();
                        }
                    }
                    while (true);
                }
            }
            else if (method == StringParseMethod.WhiteSpace || method == StringParseMethod.WhiteSpaceAllowStrings)
            {
                // Tokens are runs of non-white-space characters. With WhiteSpaceAllowStrings, a
                // token that starts with " or ' is read as a quoted string that may contain
                // spaces: a "b c" d gives [a, b c, d].
                bool allowStrings = (method == StringParseMethod.WhiteSpaceAllowStrings);

                using (StringReader sr = new StringReader(pstr))
                {
                    for (;;)
                    {
                        int ch = sr.Peek();
                        while (ch != -1 && char.IsWhiteSpace((char)ch)) { sr.Read(); ch = sr.Peek(); }
                        if (ch == -1) return;

                        if (allowStrings)
                        {
                            if (ch == '\"')
                            {
                                // A quoted string is added even when it is empty. Text right after
                                // the closing quote starts a new token, so "ab"cd gives [ab, cd].
                                string qstr = this.ReadString(sr, (char)ch, true);
                                this.Add(qstr);
                                continue;
                            }
                            else if (ch == '\'')
                            {
                                string qstr = this.ReadString(sr, (char)ch, true);
                                this.Add(qstr);
                                continue;
                            }
                        }

                        StringBuilder sbx = new StringBuilder(128);
                        while (ch != -1 && char.IsWhiteSpace((char)ch) == false)
                        {
                            sbx.Append((char)sr.Read());
                            ch = sr.Peek();
                        }

                        string val = sbx.ToString().Trim();
                        if (string.IsNullOrEmpty(val) == false) this.Add(val);
                    }
                }
            }
            else
            {
                // Empty parts are kept, and each part is trimmed unless NoTrim was set: "a; ;b"
                // with SemiColon gives [a, "", b].
                string[] a = pstr.Split(CR_NL, StringSplitOptions.None);

                
                foreach (string s in a)
                {
                    string val = noTrim ? s : s.Trim();
                    this.Add(val);
                }
            }
        }

        /// <summary>
        /// Reads fields until the reader is exhausted, so a trailing comma adds no empty last
        /// field: "a," gives [a].
        /// </summary>
        protected void ParseCSVLine(string line)
        {
            using (StringReader sr = new StringReader(line))
            {
                while (sr.Peek() != -1)
                {
                    this.Add(this.ReadCSVField(sr));
                }
            }
        }

        protected string ReadCSVField(StringReader sr)
        {
            StringBuilder sbx = new StringBuilder(128);

            // At the end of input Peek returns -1, which casts to a non-white-space char, so this
            // loop stops. Leading white space is skipped, but trailing white space in an unquoted
            // field is kept: "a ,b" gives ["a ", b].
            while (char.IsWhiteSpace((char)sr.Peek()))
            {
                sr.Read();
            }

            // A field that opens with a double quote keeps commas inside it until a closing quote.
            bool quote = (sr.Peek() == '\"');
            if (quote) sr.Read();

            while (sr.Peek() != -1)
            {
                int ch = sr.Peek();
                // A doubled quote becomes one literal quote. Any other quote ends the field, and
                // the one character after it, which is the comma in well-formed input, is consumed
                // with it. For example, a,"b,c","d""e" gives [a, b,c, d"e].
                if (ch == '\"')
                {
                    sr.Read();
                    ch = sr.Peek();
                    if (ch == '\"')
                    {
                        sr.Read();
                        sbx.Append('\"');
                    }
                    else
                    {
                        sr.Read();
                        break;                      // end string because of (") double quote
                    }
                    continue;
                }
                else if (ch == ',')
                {
                    // Inside a quoted field a comma falls through and is appended as text.
                    if (quote == false)
                    {
                        sr.Read();
                        return sbx.ToString();
                    }
                }

                sbx.Append((char)sr.Read());
            }

            return sbx.ToString();
        }

        protected string LoadEscaped(string pstr, string ch, bool allowEmpty)
        {
            // Hides escaped separators behind a placeholder token before splitting, then puts the
            // plain separator back into each value: with ";", a\;b;c gives [a;b, c].
            pstr = pstr.Replace("\\" + ch, "{$$$...$$$}");
            string[] a = pstr.Split(ch.ToCharArray(), StringSplitOptions.None);

            foreach (string s in a)
            {
                string val = s.Trim();
                val = val.Replace("{$$$...$$$}", ch);
                if (allowEmpty || string.IsNullOrEmpty(val) == false)
                {
                    this.Add(val);
                }
            }
            // Returns the string with placeholders substituted; the callers in Load ignore it.
            return pstr;
        }

        protected string ReadString(StringReader sr, char stringEnd, bool allowEscapeChars)
        {
            StringBuilder sbx = new StringBuilder(128);
            // Expects the reader to be positioned on the opening quote, which is consumed without
            // being checked.
            sr.Read();  // just read the opening quote
            for (; ; )
            {
                int ch = sr.Read();
                if (ch == -1 || ch == stringEnd) break;
                // A backslash makes the next character literal, so 'it\'s' reads as it's. A
                // missing closing quote reads to the end of input.
                if (allowEscapeChars && ch == '\\') ch = sr.Read();
                sbx.Append((char)ch);
            }
            return sbx.ToString();
        }

        #region Public Members

        /// <summary>
        /// Setting this does not reparse; it only changes the separator the parameterless ToString
        /// uses.
        /// </summary>
        public StringParseMethod ParseMethod
        {
            get { return _mParseMethod; }
            set { _mParseMethod = value; }
        }

        /// <summary>
        /// The parameterless list uses Newlines, so ToString() puts each entry on its own line.
        /// </summary>
        public StringList() : this(StringParseMethod.Newlines) {}

        public StringList(StringParseMethod meth)
        {
            this.ParseMethod = meth;
        }

        /// <summary>
        /// Leaves ParseMethod at the enum's default value.
        /// </summary>
        public StringList(int capacity) : base(capacity) {}

        /// <summary>
        /// Null and empty strings are skipped; a null array throws on a.Length.
        /// </summary>
        public StringList(string[] a)
            : base(a.Length)
        {
            foreach (string s in a)
            {
                if (string.IsNullOrEmpty(s) == false) this.Add(s);
            }
        }
        
        public StringList(List<string> list)
            : base(list.Count)
        {
            foreach (string s in list)
            {
                if (string.IsNullOrEmpty(s) == false) this.Add(s);
            }
        }

        /// <summary>
        /// Count() enumerates the sequence once for capacity and the loop enumerates it again, so a
        /// lazy sequence runs twice.
        /// </summary>
        public StringList(IEnumerable<string> list)
            : base(list.Count())
        {
            foreach (string s in list)
            {
                if (string.IsNullOrEmpty(s) == false) this.Add(s);
            }
        }


        /// <summary>
        /// Accepts a null list and then starts empty with capacity 16.
        /// </summary>
        public StringList(IEnumerable<string> list, StringParseMethod m)
            : base(list != null ? list.Count() : 16)
        {
            this.ParseMethod = m;
            if (list != null)
            {
                foreach (string s in list)
                {
                    if (string.IsNullOrEmpty(s) == false) this.Add(s);
                }
            }
        }

        /// <summary>
        /// A bare string is parsed with SemiColon, not Newlines as in the parameterless
        /// constructor.
        /// </summary>
        public StringList(string pstr)
        {
            this.ParseMethod = StringParseMethod.SemiColon;
            this.Load(pstr, this.ParseMethod);
        }

        public StringList(string pstr, StringParseMethod meth)
        {
            this.ParseMethod = meth;
            this.Load(pstr, this.ParseMethod);
        }

        /// <summary>
        /// Copies the entries as they are, including empty ones that the collection constructors
        /// would skip, and keeps ParseMethod.
        /// </summary>
        public StringList Clone()
        {
            StringList ret = new StringList(this.Count);
            ret.ParseMethod = this.ParseMethod;
            ret.AddRange(this);
            return ret;
        }

        public int GetIntAt(int i, int def)
        {
            // An index out of range returns def without parsing.
            if (i < 0) return def;
            if (i >= this.Count) return def;
            return Value.GetIntValue(this[i], def);
        }

        public string TryGetAt(int i, string defv)
        {
            if (i < 0) return defv;
            if (i >= this.Count) return defv;
            return this[i];
        }

        public bool ContainsNoCase(string str)
        {
            return (this.IndexNoCase(str) >= 0);
        }

        public int IndexNoCase(string str)
        {
            int i=0;
            foreach (string s in this)
            {
                if (s.EqualsIgnoreCase(str)) return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Parses the whole source on every call: TryGet(SemiColon, "a;b;c", 1, "x") gives "b", and
        /// index 5 gives "x".
        /// </summary>
        public static string TryGet(StringParseMethod method, string src, int idx, string defV)
        {
            StringList o = new StringList(src, method);
            return o.TryGetAt(idx, defV);
        }

        public static int TryGetInt(StringParseMethod method, string src, int idx, int defV)
        {
            string s = TryGet(method, src, idx, "");
            return Value.GetIntValue(s, defV);
        }

        /// <summary>
        /// Adds a list of items that are not already in the list. Best to use with strings only.
        /// </summary>
        public void AddUnique(IEnumerable<string> other)
        {
            if (other != null)
            {
                foreach (string s in other)
                {
                    this.AddUnique(s);
                }
            }
        }

        /// <summary>
        /// Adds a single value if it does not already exist in the list.
        /// </summary>
        /// <returns>True if a value was added and did not exist in the string list</returns>
        public bool AddUnique(string str)
        {
            // IndexOf uses ordinal, case-sensitive equality, so "A" and "a" can both be added.
            if (str.IsNull()) return false;

            if (this.IndexOf(str) == -1)
            {
                this.Add(str);
                return true;
            }
            return false;
        }

        public void AddUniqueNoCase(IEnumerable<string> other)
        {
            if (other != null)
            {
                foreach (string s in other)
                {
                    this.AddUniqueNoCase(s);
                }
            }
        }

        /// <summary>
        /// Entries for which IsNull() is true are never added; matching uses EqualsIgnoreCase.
        /// </summary>
        public bool AddUniqueNoCase(string str)
        {
            if (str.IsNull() == false)
            {
                if (this.IndexNoCase(str) == -1)
                {
                    this.Add(str);
                    return true;
                }
            }
            return false;
        }

        public int ReplaceAll(string old, string newv)
        {
            // Equal arguments return 0 at once, so replacements that change nothing are never
            // counted.
            if (old == newv) return 0;

            int nreplaced = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] == old)
                {
                    this[i] = newv;
                    nreplaced++;
                }
            }
            return nreplaced;
        }

        /// <summary>
        /// Joins the entries with the separator that matches m. Escaped methods backslash-escape
        /// the separator inside values, and SplitOnCommaQuoted quotes values as CSV.
        /// </summary>
        public string ToString(StringParseMethod m)
        {
            StringBuilder ret = new StringBuilder(256);
            // Strips flag bits so that, for example, SemiColon|NoTrim still joins with ";".
            m &= ~(StringParseMethod.NoTrim | StringParseMethod.NoQuotes);
            
            foreach (string s in this)
            {
                string val = s;
                
                // A separator is added only once the builder holds text, so leading empty entries
                // leave no mark: ["", "b"] with SemiColon gives "b". An unsupported m therefore
                // throws NotImplementedException only when a separator is needed.
                if (ret.Length > 0)
                {
                    if (m == StringParseMethod.Newlines || m == StringParseMethod.NewlinesAllowEmpty || m == StringParseMethod.SplitOnLines
                        || m == StringParseMethod.Column || m == StringParseMethod.NewLineSeparated)
                    {
                        ret.AppendLine();
                    }
                    else if (m == StringParseMethod.TrimTokens)
                    {
                        ret.Append(", ");
                    }
                    else if (m == StringParseMethod.Comma || m == StringParseMethod.EscapedComma || m == StringParseMethod.CommaSeparated
                        || m == StringParseMethod.SplitOnCommaQuoted)
                    {
                        ret.Append(",");
                    }
                    else if (m == StringParseMethod.Space)
                    {
                        ret.Append(" ");
                    }
                    else if (m == StringParseMethod.EqualSign || m == StringParseMethod.EscapedEqualSign)
                    {
                        ret.Append("=");
                    }
                    else if (m == StringParseMethod.SemiColon || m == StringParseMethod.EscapedSemiColon || m == StringParseMethod.SemicolonStrict)
                    {
                        ret.Append(";");
                    }
                    else if (m == StringParseMethod.Pipe || m == StringParseMethod.EscapedPipe || m == StringParseMethod.EscapedPipeAllowEmpty)
                    {
                        ret.Append("|");
                    }

                    else if (m == StringParseMethod.Tabs)
                    {
                        ret.Append('\t');
                    }

                    else if (m == StringParseMethod.Path)
                    {
                        ret.Append('/');
                    }
                    else if (m == StringParseMethod.UrlPath)
                    {
                        ret.Append('/');
                    }
                    else if (m == StringParseMethod.FileSystemPath)
                    {
                        ret.Append('\\');
                    }

                    else if (m == StringParseMethod.Hyphen)
                    {
                        ret.Append('-');
                    }
                    else if (m == StringParseMethod.Colon || m == StringParseMethod.IndexKeyword)
                    {
                        ret.Append(':');
                    }
                    else if (m == StringParseMethod.Dot)
                    {
                        ret.Append('.');
                    }
                    else if (m == StringParseMethod.Underline)
                    {
                        ret.Append('_');
                    }
                    else if (m == StringParseMethod.Ampersand || m == StringParseMethod.UrlQuery || m == StringParseMethod.QueryString || m == StringParseMethod.EscapedAmpersand)
                    {
                        ret.Append('&');
                    }
                    else if (m == StringParseMethod.IndexKeywordList)
                    {
                        ret.Append(';');
                    }
                    else if (m == StringParseMethod.WhiteSpace || m == StringParseMethod.WhiteSpaceAllowStrings)
                    {
                        ret.Append(' ');
                    }
                    else if (m == StringParseMethod.None)
                    {
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
                // Only these methods escape separators; EscapedAmpersand, IndexKeyword and
                // IndexKeywordList write values as they are.
                if (m == StringParseMethod.EscapedSemiColon)
                {
                    val = val.Replace(";", "\\;");
                }
                else if (m == StringParseMethod.EscapedPipe || m == StringParseMethod.EscapedPipeAllowEmpty)
                {
                    val = val.Replace("|", "\\|");
                }
                else if (m == StringParseMethod.EscapedComma)
                {
                    val = val.Replace(",", "\\,");
                }
                else if (m == StringParseMethod.EscapedEqualSign)
                {
                    val = val.Replace("=", "\\=");
                }
                else if (m == StringParseMethod.TrimTokens)
                {
                    val = val.Trim();
                }
                else if (m == StringParseMethod.SplitOnCommaQuoted && (val.Contains(",") || val.Contains("\"")))
                {
                    // Inner quotes are doubled and the whole value is wrapped in quotes: a"b
                    // becomes "a""b".
                    val = "\"" + val.Replace("\"", "\"\"") + "\"";
                }
                ret.Append(val);
            }
            return ret.ToString();
        }

        public string ToString(string del, string defIfEmpty)
        {
            // defIfEmpty is used only for an empty list; a list holding only empty strings returns
            // "".
            if (this.Count == 0) return defIfEmpty;
            return this.ToString(del);
        }

        public string ToString(string del)
        {
            StringBuilder ret = new StringBuilder(256);

            foreach (string s in this)
            {
                string val = s;

                // "quoted-comma" is a special value: each entry goes through Quote() and entries
                // are joined with ", ". A null del concatenates the entries with nothing between
                // them.
                if (del == "quoted-comma")
                {
                    val = val.Quote();
                }

                if (ret.Length > 0 && del != null)
                {
                    if (del == "quoted-comma")
                    {
                        ret.Append(", ");
                    }
                    else
                    {
                        ret.Append(del);
                    }
                }
                ret.Append(val);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Uses the stored ParseMethod, so the output matches the method the list was built with.
        /// </summary>
        public override string ToString()
        {
            return this.ToString(this.ParseMethod);
        }
        #endregion
    }
}
