using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
   public static class ExtensionMethods_string
   {
      public static string UrlEscapeDataString(this string self)
      {
         // null and "" come back unchanged.
         if (self.IsNull()) return self;
         return Uri.EscapeDataString(self);
      }

      /// <summary>The url this string (an url or a file system path) names.</summary>
      public static IUrl ToUrl(this string self)
      {
         return new Url(self);
      }

      /// <summary>Runs action on this object and returns it (to set up an object where it is made).</summary>
      public static T With<T>(this T self, Action<T> action)
      {
         action(self);
         return self;
      }

      public static bool HasUrlScheme(this string self, string scheme)
      {
         // The check is case-sensitive against "scheme:", so "http" checks for "http:".
         return self.StartsWith(scheme.Colon());
      }

      public static bool EndsWithSlashLike(this string self)
      {
         if (self.IsNull()) return false;
         // IsNull also covers "", so Length - 1 is a valid index here.
         return (self[self.Length - 1] == '/' ||
            self[self.Length - 1] == '\\');
      }

      public static bool StartsWithSlashLike(this string self)
      {
         if (self.IsNull()) return false;
         return (self[0] == '/' || self[0] == '\\');
      }

      /// <summary>
      /// Breaks camel case apart into separate words for the UI
      /// </summary>
      public static string CamelToUIString(this string self)
      {
         StringBuilder sb = new StringBuilder(self.Length + 10);

         char? l = null;
         foreach (char c in self)
         {
            // A space goes only where a lowercase letter is followed by an uppercase one.
            // "myValue" gives "my Value", while "HTMLParser" is returned unchanged.
            if (char.IsUpper(c) && (l != null && char.IsLower(l.Value)))
               sb.Append(" ");

            sb.Append(c);

            l = c;
         }

         return sb.ToString();
      }


      /// <remarks>
      /// Non-alphas are ignored
      /// </remarks>
      public static bool IsUpper(this string self)
      {
         // Strings with no lowercase letters, including "" and "123", count as upper.
         foreach (char c in self)
         {
            if (char.IsLower(c))
               return false;
         }

         return true;
      }


      /// <remarks>
      /// Non-alphas are ignored
      /// </remarks>
      public static bool IsLower(this string self)
      {
         foreach (char c in self)
         {
            if (char.IsUpper(c))
               return false;
         }

         return true;
      }

      /// <summary>
      /// Converts "word" to "Word"
      /// </summary>
      public static string ToCap(this string self)
      {
         if (self.IsNull())
            return self;

         string q = self.ToLowerInvariant();

         // The rest is lowercased too, so "wORD" gives "Word". For a single character,
         // Substring(1) gives "".
         return q[0].ToString().ToUpperInvariant() + q.Substring(1);
      }

      /// <summary>
      /// Escapes necessary characters for a string in XML (for example &lt; becomes &amp;lt;)
      /// </summary>
      public static string ToXmlEscaped(this string self)
      {
         return System.Security.SecurityElement.Escape(self);
      }

      /// <summary>
      /// Encoding a string in a URL uses % signs. So we can't use % signs in our paths.
      /// Instead of the typical way here is our own escaping pattern.
      /// </summary>
      public static string EscapeUriSegment(this string self)
      {
         return self.Replace("#", "%23");
      }

      /// <summary>
      /// Our own un-escaping procedure for url segments
      /// </summary>
      public static string UnescapeUriSegment(this string self)
      {
         return self.Replace("%23", "#");
      }

      /// <summary>
      /// Adds a space on end of the supplied string
      /// </summary>
      public static string Space(this string str)
      {
         return str + " ";
      }

      /// <summary>
      /// Adds a space on the end of the supplied string (if the string is not empty)
      /// </summary>
      public static string RightSpaceIfNotEmpty(this string str)
      {
         if (str.IsNull()) return str;

         return str + " ";
      }

      /// <summary>
      /// Adds a space on the beginning of the supplied string (if the string is not empty)
      /// </summary>
      public static string LeftSpaceIfNotEmpty(this string str)
      {
         if (str.IsNull()) return str;

         return " " + str;
      }

      /// <summary>
      /// Adds a colon on end of the supplied string (USA: :)
      /// </summary>
      public static string Colon(this string str)
      {
         return str + ":";
      }

      /// <summary>
      /// Removes an ellipses (...) if it is there, does nothing otherwise
      /// </summary>
      public static string RemoveEllipses(this string str)
      {
         if (str.EndsWith("..."))
            return str.Substring(0, str.Length - 3);
         else
            return str;
      }

      /// <summary>
      /// Converts a string into nonbreaking space, using the nonbreaking space character (\u00A0 or &amp;nbsp.;)
      /// </summary>
      public static string ToNonbreaking(this string str)
      {
         // Only U+0020 is replaced, and other whitespace stays as it is.
         return str.Replace(' ', '\u00A0');
      }

      /// <summary>
      /// Converts a string into a platform correct caption
      /// </summary>
      public static string ToPlatformCaption(this string str)
      {
         return str;
      }

      /// <summary>
      /// Adds an ellipses (...) on end of the supplied string
      /// </summary>
      public static string Ellipses(this string str)
      {
         return str + "...";
      }

      /// <summary>
      /// Is the string null or empty ("")
      /// </summary>
      public static bool IsNull(this string str)
      {
         return string.IsNullOrEmpty(str);
      }

      /// <summary>
      /// Is the string neither null nor empty ("")
      /// </summary>
      public static bool IsNotNull(this string str)
      {
         return !string.IsNullOrEmpty(str);
      }

      /// <summary>
      /// A shorthand for the String.Format
      /// </summary>
      public static string Fmt(this string str, params object[] args)
      {
         return String.Format(str, args);
      }


      /// <remarks>
      /// If this string is null, returns whether the other string is null too
      /// </remarks>
      public static bool EndsWithIgnoreCase(this string str, string compareTo)
      {
         if (str == null)
            return str == compareTo;

         // compareTo must not be null once str is non-null, since EndsWith throws on null.
         return str.EndsWith(compareTo, StringComparison.InvariantCultureIgnoreCase);
      }


      /// <remarks>
      /// If this string is null, returns whether the other string is null too
      /// </remarks>
      public static bool StartsWithIgnoreCase(this string str, string compareTo)
      {
         if (str == null)
            return str == compareTo;

         return str.StartsWith(compareTo, StringComparison.InvariantCultureIgnoreCase);
      }


      public static string TrimEndSlashes(this string input)
      {
         return input.TrimEnd('/', '\\');
      }


      /// <remarks>
      /// If this string is null, returns whether the other string is null too
      /// </remarks>
      public static bool EqualsIgnoreCase(this string str, string compareTo)
      {
         if (str == null)
            return compareTo == null;

         return str.Equals(compareTo, StringComparison.InvariantCultureIgnoreCase);
      }


      public static bool ContainsIgnoreCase(this string str, string compareTo)
      {
         // Escaping makes regex characters literal, so "a.b" matches only "a.b". An empty
         // compareTo matches any str.
         string s = System.Text.RegularExpressions.Regex.Escape(compareTo);
         System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(s,
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

         return r.IsMatch(str);
      }

      /// <summary>
      /// Adds a trademark stamp (™) at the end of the string.
      /// </summary>
      public static string Trademark(this string str)
      {
         return str + "™";
      }

      public static string Paren(this string str, string prefix)
      {
         // prefix goes on both sides: "x".Paren("'") gives "('x')".
         return "(" + prefix + str + prefix + ")";
      }

      public static string Bracket(this string str)
      {
         return "[" + str + "]";
      }

      public static string Curly(this string str)
      {
         return "{" + str + "}";
      }

      public static string Paren(this string str)
      {
         return "(" + str + ")";
      }

      public static string Quote(this string str)
      {
         return "\"" + str + "\"";
      }

      public static string PatchNewlines(this string str)
      {
         string s = str.Replace("\n", "\r\n");

         // Trim also removes leading and trailing newlines.
         return s.Trim();
      }

      public static string ShrinkWhitespace(this string str)
      {
         // remove multiple whitepaces

         System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(@"(\s+)", System.Text.RegularExpressions.RegexOptions.Compiled);

         // Any run of whitespace, including tabs and newlines, becomes one space: "a \t\n b" gives
         // "a b".
         string s = pattern.Replace(str, " ");

         return s.Trim();
      }

      /// <summary>
      /// Replaces every character that is not allowed in a file name with an underscore
      /// </summary>
      public static string ToFileName(this string self)
      {
         if (self == null) return null;

         StringBuilder sb = new StringBuilder();
         // null gives null and "" gives "". Every character found in Url.BadFileChars becomes "_".
         List<char> l = new List<char>(Url.BadFileChars);

         foreach (char c in self)
         {
            if (l.Contains(c))
               sb.Append("_");
            else
               sb.Append(c);
         }

         return sb.ToString();
      }

      /// <summary>
      /// Converts a string that may contain illegal identifier characters into a legal identifier by removing
      /// these bad characters. All non-letter and non-digit characters (except underscore) are converted into
      /// underscore characters (_).
      /// </summary>
      public static string ToIdentifier(this string self)
      {
         StringBuilder sb = new StringBuilder(self.Length);
         // Trimming happens before the loop, so surrounding spaces never become underscores. A
         // leading digit gets an "_" prefix, so "1 a" gives "_1_a". Empty or all-blank input gives
         // null. self must not be null.
         self = self.Trim();
         foreach (char c in self)
         {
            if (char.IsLetterOrDigit(c) || c == '_')
               sb.Append(c);
            else
               sb.Append("_");
         }
         string q = sb.ToString();

         if (q.IsNull()) return null;

         if (char.IsDigit(q[0]))
            q = "_" + q;

         return q;
      }

      /// <summary>
      /// Converts a string that may contain illegal identifier characters into a legal identifier by removing
      /// these bad characters. All non-letter and non-digit characters (except underscore) are converted into
      /// underscore characters (_), PLUS the hex value of the character (so _x02 for control-b
      /// </summary>
      public static string ToUniqueIdentifier(this string self)
      {
         StringBuilder sb = new StringBuilder(self.Length);
         self = self.Trim();
         foreach (char c in self)
         {
            if (char.IsLetterOrDigit(c) || c == '_')
               sb.Append(c);
            else
               sb.Append("_x" + ((int)c).ToString("x"));
         }
         string q = sb.ToString();

         if (q.IsNull()) return null;

         if (char.IsDigit(q[0]))
            q = "_" + q;

         return q;
      }

      /// <summary>
      /// If the string does not end with a newline character, one is appended
      /// </summary>
      public static string AssureNewlineChar(this string self)
      {
         if (string.IsNullOrEmpty(self)) return self;
         if (self[self.Length - 1] != '\n') self += '\n';

         return self;
      }

      public static string Indent(this string self, int d)
      {
         return Indent(self, d, ' ');
      }

      public static string Indent(this string self, int d, char c)
      {
         // PadLeft adds exactly d characters. A negative d leaves the string unchanged unless it
         // exceeds Length, and then it throws.
         return self.PadLeft(self.Length + d, c);
      }

      /// <summary>
      /// Get a regular expression equivalent of the text, so regex characters are escaped.
      /// </summary>
      public static System.Text.RegularExpressions.Regex GetRegexFromText(this string self, bool ignoreCase)
      {
         string q = System.Text.RegularExpressions.Regex.Escape(self);

         if (ignoreCase)
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
         else
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.None);
      }

      public static System.Text.RegularExpressions.Regex GetRegexFromWildcards(this string self, bool ignoreCase)
      {
         // "*.cs" to new Regex("EscapedRegexOf*.cs", RegexOptions.IgnoreCase)

         string q = self;

         // The sixteen Qs hold each star's place through Regex.Escape, which leaves letters alone.
         // Each star then becomes "[\S ]*", which matches non-whitespace and plain spaces but not
         // tabs or newlines. Nothing is anchored, so "*.cs" also matches inside "a.cs.bak". "?"
         // has no wildcard meaning here and is matched literally.
         q = q.Replace("*", "QQQQQQQQQQQQQQQQ");

         q = System.Text.RegularExpressions.Regex.Escape(q);

         q = q.Replace("QQQQQQQQQQQQQQQQ", "[\\S ]*");

         if (ignoreCase)
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
         else
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.None);
      }

      public static System.Text.RegularExpressions.Regex GetFileNameRegexFromWildcards(this string self, bool ignoreCase)
      {
         //"*.cs" to new Regex("^EscapedRegexOf*.cs$", RegexOptions.IgnoreCase)

         string q = self;
         bool b = q.StartsWith("*");
         bool e = q.EndsWith("*");

         q = q.Replace("*", "QQQQQQQQQQQQQQQQ");

         q = System.Text.RegularExpressions.Regex.Escape(q);

         q = q.Replace("QQQQQQQQQQQQQQQQ", "[\\S ]*");

         // Only the ends without a star are anchored: "*.cs" gives "[\S ]*\.cs$" and "a*" gives
         // "^a[\S ]*".
         if (!b) q = "^" + q;
         if (!e) q = q + "$";

         if (ignoreCase)
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
         else
            return new System.Text.RegularExpressions.Regex(q, System.Text.RegularExpressions.RegexOptions.None);
      }


      public static PatternList GetRegexListFromWildcardList(this string patterns, bool ignoreCase)
      {
         PatternList pl = new PatternList();

         StringList l = new StringList(patterns, StringParseMethod.SemiColon);
         // Each semicolon-separated pattern becomes one regex, kept in order.
         foreach (string s in l)
         {
            System.Text.RegularExpressions.Regex r = GetRegexFromWildcards(s, ignoreCase);

            pl.Add(r);
         }

         return pl;
      }

      public static PatternList GetFileNameRegexListFromWildcardList(this string patterns, bool ignoreCase)
      {
         PatternList pl = new PatternList();

         StringList l = new StringList(patterns, StringParseMethod.SemiColon);
         foreach (string s in l)
         {
            System.Text.RegularExpressions.Regex r = GetFileNameRegexFromWildcards(s, ignoreCase);

            pl.Add(r);
         }

         return pl;
      }


      public static PatternList ToFileNamePatternList(this string extensionlist)
      {
         // The resulting patterns always ignore case.
         return ExtensionList.ToPatternList(extensionlist).GetFileNameRegexListFromWildcardList(true);
      }


      public static string ToPatternList(this string extensionlist)
      {
         return ExtensionList.ToPatternList(extensionlist);
      }

      public static bool IsWrapped(this string self, string str, string b)
      {
         return self.StartsWith(str) && self.EndsWith(b);
      }

      public static bool IsWrapped(this string self, char la, char b)
      {
         return self.StartsWith(la.ToString()) && self.EndsWith(b.ToString());
      }

      public static bool IsWrapped(this string self, char la)
      {
         var b = la;
         // Opening brackets pair with their closer. Any other character must appear at both ends,
         // so a one-character "'" counts as wrapped by '\''.
         if (la == '{') b = '}';
         if (la == '<') b = '>';
         if (la == '(') b = ')';
         if (la == '[') b = ']';

         return self.IsWrapped(la, b);
      }


      public static string Unwrap(this string self, int count)
      {
         // Removes count characters from each end: "[ab]".Unwrap(1) gives "ab". Length must be at
         // least 2 * count.
         return self.Substring(count, self.Length - (count * 2));
      }

      public static string Subtract(this string self, int count)
      {
         return self.Substring(0, self.Length - count);
      }

      /// <remarks>
      /// Null-Safe
      /// </remarks>
      /// <remarks>
      /// After first space. Returns whole string if space not found.  Returns empty string if space is last character
      /// </remarks>
      public static string ToEndFromSpace(this string self)
      {
         if (self.IsNull()) return self;

         int i = self.IndexOf(' ');
         if (i == -1) return self;
         if (i == self.Length - 1) return "";

         return self.Substring(i + 1);
      }

      /// <remarks>
      /// Null-Safe
      /// </remarks>
      /// <remarks>
      /// Up to the specified occurence, i.e. GetUpTo('\\', 0) will return everything up to the first slash.  Returns whole string if the occurence is not found
      /// </remarks>
      public static string UpToCharacter(this string self, char c, int cIndex = 0)
      {
         if (self.IsNull()) return self;

         int got = 0;
         int index = 0;
         foreach (char cc in self)
         {
            if (c == cc)
            {
               // cIndex is zero-based: "a/b/c".UpToCharacter('/', 1) gives "a/b". A negative
               // cIndex never matches, so the whole string comes back.
               if (index == cIndex)
                  return self.Substring(0, got);

               index++;
            }

            got++;
         }

         return self;
      }

      public static string ToEndFrom(this string self, int index)
      {
         if (self.IsNull()) return self;

         return self.Substring(index, self.Length - index);
      }

      /// <remarks>
      /// Null-Safe
      /// </remarks>
      /// <remarks>
      /// After the first occurence of the character.  Returns empty string if the character is not found, or if the caracter is the last.
      /// </remarks>
      public static string ToEndFrom(this string self, char c)
      {
         if (self.IsNull()) return self;

         int i = self.IndexOf(c);
         if (i == -1) return "";
         if (i == self.Length - 1) return "";

         return self.Substring(i + 1);
      }

      /// <remarks>
      /// Null-Safe
      /// </remarks>
      /// <remarks>
      /// Exclusively after the last index of the character, everything to follow.  Returns the whole string if the character is not found
      /// </remarks>
      public static string ToEndFromLast(this string self, char c)
      {
         if (self.IsNull()) return self;

         int i = self.LastIndexOf(c);
         if (i == -1) return self;
         if (i == self.Length - 1) return "";

         return self.Substring(i + 1);
      }

      /// <remarks>
      /// Null-Safe
      /// </remarks>
      /// <remarks>
      /// Up to the last occurence of the character.  Returns empty string if the character is not found.
      /// </remarks>
      public static string UpToLastCharacter(this string self, char c)
      {
         if (self.IsNull()) return self;

         int i = self.LastIndexOf(c);
         if (i == -1) return "";

         return self.Substring(0, i);
      }

      public static int GetLastPathSlashIndex(this string self)
      {
         int i1 = self.LastIndexOf('/');
         int i2 = self.LastIndexOf('\\');
         if (i1 == -1) return i2;
         if (i2 == -1) return i1;

         // Mixed separators are allowed: "a/b\c" gives 3. The result is -1 only when neither slash
         // occurs.
         return Math.Max(i1, i2);
      }

      public static int GetFirstPathSlashIndex(this string self)
      {
         int i1 = self.IndexOf('/');
         int i2 = self.IndexOf('\\');
         if (i1 == -1) return i2;
         if (i2 == -1) return i1;

         return Math.Min(i1, i2);
      }

      /// <summary>
      /// Get the index of the beginning of the extension if the path contains one.  -1 if not.
      /// </summary>
      public static int GetExtensionIndex(this string self)
      {
         int s1 = self.LastIndexOf('/');
         int s2 = self.LastIndexOf('\\');
         int p = self.LastIndexOf('.');

         // A slash after the last dot means the dot belongs to a directory: "dir.x/file" gives -1
         // and "a/b.txt" gives 3. With no dot, p is already -1.
         if (s1 > p || s2 > p) return -1;

         return p;
      }

      public static T ParseEnum<T>(this string self)
      {
         // The name is matched case-insensitively. Enum.Parse also accepts numbers and
         // comma-separated names, and throws on an unknown name.
         return (T)Enum.Parse(typeof(T), self, true);
      }

      public static bool ContainsDigit(this string self)
      {
         // Only ASCII digits count.
         return self.IndexOfAny(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) >= 0;
      }

      public static string ToInvariantDecimalSeparator(this string self)
      {
         if (self.IsNull()) return self;
         if (!self.ContainsDigit()) return self;

         // The digit check keeps text with no number in it from being rewritten. When the current
         // separator is already ".", nothing changes.
         return self.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".");
      }

      public static bool TryParse(this string self, out int ls)
      {
         var v = Int32.TryParse(self, out ls);
         return v;
      }

      public static bool TryParse(this string self, out double ls)
      {
         return self.TryParse(System.Globalization.NumberFormatInfo.InvariantInfo, out ls);
      }

      public static bool TryParse(this string self, out decimal ls)
      {
         return self.TryParse(System.Globalization.NumberFormatInfo.InvariantInfo, out ls);
      }

      public static bool TryParse(this string self, out float ls)
      {
         return self.TryParse(System.Globalization.NumberFormatInfo.InvariantInfo, out ls);
      }

      public static bool TryParse(this string self, IFormatProvider f, out double ls)
      {
         // The current culture's decimal separator becomes "." before parsing. With "," as the
         // separator, "1,5" becomes "1.5" and parses to 1.5. Any exception yields false with ls
         // left at 0.
         self = self.ToInvariantDecimalSeparator();
         ls = 0;
         if (self.IsNull()) return false;
         try
         {
            ls = Double.Parse(self, f);
            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static bool TryParse(this string self, IFormatProvider f, out decimal ls)
      {
         self = self.ToInvariantDecimalSeparator();
         ls = 0;
         if (self.IsNull()) return false;
         try
         {
            ls = decimal.Parse(self, f);
            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static bool TryParse(this string self, IFormatProvider f, out float ls)
      {
         self = self.ToInvariantDecimalSeparator();
         ls = 0;
         if (self.IsNull()) return false;
         try
         {
            ls = float.Parse(self, f);
            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static bool TryParse(this string self, out DateTime ls)
      {
         ls = DateTime.MinValue;
         if (self.IsNull()) return false;
         try
         {
            // RoundtripKind keeps the Kind that a "Z" or an offset implies. On failure ls is
            // DateTime.MinValue.
            if (!DateTime.TryParse(self,
               System.Globalization.DateTimeFormatInfo.InvariantInfo,
               System.Globalization.DateTimeStyles.RoundtripKind, out ls))
               return false;

            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }

      public static string ToUIString(this string text)
      {
         if (text.IsNull())
            return "(not set)";

         // An all-lowercase "name" gives "Name". "firstName" gives "first Name", and its first
         // letter is not capitalized.
         if (text.IsLower())
            return text.ToCap();
         else
            return text.CamelToUIString();
      }

      public static string ExtractEmbeddedString(this string self)
      {
         // Takes the text between the first and last double quote: say "hi" now gives hi. A single
         // quote gives null.
         var f = self.IndexOf('\"');
         var l = self.LastIndexOf('\"');

         if (f == -1) return null;
         if (l == -1 || l == f) return null;

         return self.Substring(f + 1, l - 1 - f);
      }

      public static string SetEmbeddedString(this string self, string x)
      {
         var f = self.IndexOf('\"');
         var l = self.LastIndexOf('\"');

         if (f == -1) return null;
         if (l == -1) return null;

         // Both quotes are kept and the text between them is replaced: say "hi" now with "yo"
         // gives say "yo" now.
         return self.Substring(0, f + 1) + x + self.Substring(l);
      }


      public static bool IsValidEmail(this string inputEmail)
      {
         string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                 @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                 @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

         System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(strRegex);
         if (re.IsMatch(inputEmail))
            return true;
         else
            return false;
      }
   }


   ///////////////////

   /// <summary>
   /// Custom dictionary class for simple, predictable string parsing. Supports multiple delimiting
   /// methods (eg: semicolons, commas, etc) as well as delimiter escaping (eg: "\;"). This special
   /// StringDictionary is for OUTPUT and should not be used to parse inputs.
   /// </summary>
   public class CustomStringDictionary : Dictionary<string, string>
   {
      public StringParseMethod ParseMethod
      {
         get { return _mParseMethod; }
         set { _mParseMethod = value; }
      }
      public StringParseMethod ValueParseMethod
      {
         get { return _mValueParseMethod; }
         set { _mValueParseMethod = value; }
      }

      StringParseMethod _mParseMethod = StringParseMethod.EscapedSemiColon;
      StringParseMethod _mValueParseMethod = StringParseMethod.EscapedEqualSign;

      public CustomStringDictionary() { }

      public CustomStringDictionary(StringParseMethod m) { this.ParseMethod = m; }

      public CustomStringDictionary(StringParseMethod m, StringParseMethod valueParse) { this.ParseMethod = m; this.ValueParseMethod = valueParse; }

      public CustomStringDictionary(string src) { Parse(src); }

      public CustomStringDictionary(IDictionary<string, string> x) : base(x) { }

      /// <summary>
      /// ParseMethod has to be set before Parse runs, because Parse splits with it.
      /// </summary>
      public CustomStringDictionary(string src, StringParseMethod m) { this.ParseMethod = m; Parse(src); }

      public void Parse(string src)
      {
         StringList l = new StringList(src, ParseMethod);
         foreach (string s in l)
         {
            StringList v = new StringList(s, _mValueParseMethod);

            // A missing key becomes "[ERROR]" and a missing value becomes null. A repeated key
            // keeps its last value.
            string key = v.TryGetAt(0, "[ERROR]");
            string value = v.TryGetAt(1, null);

            if (this.ParseMethod == StringParseMethod.UrlQuery && value != null)
               value = Uri.UnescapeDataString(value);

            this[key] = value;
         }
      }

      public override string ToString()
      {
         StringBuilder sb = new StringBuilder();

         string delim = ";";
         switch (ParseMethod)
         {
            case StringParseMethod.Newlines:
            case StringParseMethod.SemiColon:
            case StringParseMethod.EscapedSemiColon:
               delim = ";"; break;

            case StringParseMethod.Pipe:
            case StringParseMethod.EscapedPipe:
            case StringParseMethod.EscapedPipeAllowEmpty:
               delim = "|"; break;

            case StringParseMethod.Colon:
               delim = ":"; break;

            case StringParseMethod.Comma:
            case StringParseMethod.EscapedComma:
               delim = ","; break;

            case StringParseMethod.Dot:
               delim = "."; break;

            case StringParseMethod.Ampersand:
            case StringParseMethod.EscapedAmpersand:
            case StringParseMethod.UrlQuery:
            case StringParseMethod.QueryString:
               delim = "&"; break;

            default:
               // Only the methods listed above can be written. Newlines is written with ";" as its
               // delimiter, not a newline.
               throw new NotSupportedException();
         }

         foreach (var kvp in this)
         {
            if (sb.Length > 0)
               sb.Append(delim);

            string value = kvp.Value;
            if (value == null) value = "";

            string assign = "=";
            switch (this._mValueParseMethod)
            {
               case StringParseMethod.EqualSign:
               case StringParseMethod.EscapedEqualSign:
                  assign = "=";
                  break;

               case StringParseMethod.Colon:
                  assign = ":";
                  break;

               default:
                  throw new NotSupportedException();
            }

            // Query-style methods skip backslash escaping. UrlQuery escapes the value below
            // instead, which Parse reverses with UnescapeDataString. Keys are never escaped.
            if (this.ParseMethod != StringParseMethod.UrlQuery && this.ParseMethod != StringParseMethod.QueryString && this.ParseMethod != StringParseMethod.Ampersand)
            {
               value = value.Replace(assign, "\\" + assign);
               value = value.Replace(delim, "\\" + delim);
            }

            sb.Append(kvp.Key);
            sb.Append(assign);
            if (value != null)
            {
               if (this.ParseMethod == StringParseMethod.UrlQuery)
                  value = value.UrlEscapeDataString();

               sb.Append(value);
            }
         }

         return sb.ToString();
      }

      public bool GetBool(string key, bool defaultvalue)
      {
         // A missing key passes null to Value.GetBoolValue along with the default.
         return Value.GetBoolValue(this.GetString(key, null), defaultvalue);
      }

      public double GetDouble(string key, double defaultvalue)
      {
         return Value.GetDoubleValue(this.GetString(key, null), defaultvalue);
      }

      public DateTime? GetDate(string key)
      {
         return Value.GetDateTimeValue(this.GetString(key, null));
      }

      public int GetInt(string key, int defaultvalue)
      {
         return Value.GetIntValue(this.GetString(key, null), defaultvalue);
      }

      public string GetString(string key, string defaultvalue)
      {
         string v;
         // A key stored with a null value returns null, not defaultvalue.
         if (this.TryGetValue(key, out v))
            return v;
         return defaultvalue;
      }
   }

}
