/*
 * Text search over a plain string in three modes: literal text, wildcards or a regular expression.
 * Case sensitivity comes from FindMatchCase. Settings can be copied from a FindTextPane or set
 * directly. Find is the single primitive: Count and ReplaceAllText call it in a loop, advancing a
 * start offset after each hit, while Matches tests a whole string instead of locating a position.
 */
using System;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;
using System.Text.RegularExpressions;

namespace BELRIDOR.AppLibrary
{
	public class FindTextSource : IFindTextSource
	{
		public FindTextSource() { }
		public FindTextSource(FindTextPane pane)
		{
			FindMatchCase = pane.FindMatchCase;
			FindMode = pane.FindMode;
			FindOption = pane.FindOption;
			FindReplaceText = pane.FindReplaceText;
			FindText = pane.FindText;
		}


		public bool FindMatchCase { get; set; }
		public FindMode FindMode { get; set; }
		public FindOption FindOption { get; set; }
		public string FindReplaceText { get; set; }
		public string FindText { get; set; }

		#region IFindTextSource Members

		/// <summary>
		/// Returns the index of the first match at or after start, or -1 if there is none, and
		/// reports the match length through len. Literal mode uses the search text's length, while
		/// the regex modes use the length of the actual match.
		/// </summary>
		public int Find(string text, int start, out int len)
		{
			int index = -1;
			len = 0;

			string search = FindText;
			if (search.IsNull())
				return -1;

			// Comparison is case-insensitive by default. Setting FindMatchCase makes it
			// case-sensitive, and the regex builders get the inverse flag for the same effect.
			StringComparison compareType = StringComparison.InvariantCultureIgnoreCase;
			if (FindMatchCase == true) compareType = StringComparison.InvariantCulture;
			switch (FindOption)
			{
				case FindOption.Text:
					len = search.Length;
					index = text.IndexOf(search, start, compareType);
					break;
				case FindOption.Wildcards:
					Regex r = search.GetRegexFromWildcards(!FindMatchCase);
					Match items = r.Match(text, start);
					if (items.Success)
					{
						len = items.Length;
						index = items.Index;
					}
					break;
				case FindOption.RegularExpression:
					Regex r2 = search.GetRegexFromText(!FindMatchCase);
					Match items2 = r2.Match(text, start);
					if (items2.Success)
					{
						len = items2.Length;
						index = items2.Index;
					}
					break;
			}
			return index;
		}

		/// <summary>
		/// Counts non-overlapping matches from the start of the text. For example, "aaaa" searched
		/// for "aa" finds index 0, then index 2, so the result is 2.
		/// </summary>
		public int Count(string text)
		{
			if (text.IsNull())
				return 0;

			int start = 0;
			int len = 0;
			int count = 0;

			while (true)
			{
				int ix = Find(text, start, out len);
				if (ix == -1)
					break;
				count++;
				// Advancing by at least 1 stops a zero-length regex match from being found at the
				// same index forever.
				start = ix + Math.Max(len, 1);
				if (start > text.Length)
					break;
			}
			return count;
		}

		/// <summary>
		/// In Text mode the whole string must equal the search text. The wildcard and regex modes
		/// succeed if a match occurs anywhere in the string.
		/// </summary>
		public bool Matches(string text)
		{
			string search = FindText;

			StringComparison compareType = StringComparison.InvariantCultureIgnoreCase;
			if (FindMatchCase == true) compareType = StringComparison.InvariantCulture;

			switch (FindOption)
			{
				case FindOption.Text:
					return text.Equals(search, compareType);
				case FindOption.Wildcards:
					Regex r = search.GetRegexFromWildcards(!FindMatchCase);
					Match items = r.Match(text, 0);
					return items.Success;
				case FindOption.RegularExpression:
					Regex r2 = search.GetRegexFromText(!FindMatchCase);
					Match items2 = r2.Match(text, 0);
					return items2.Success;
			}
			return false;
		}

		/// <summary>
		/// Replaces every match in turn and returns the new string.
		/// </summary>
		public string ReplaceAllText(string text)
		{
			int len;
			int start = 0;
			while (true)
			{
				start = Find(text, start, out len);
				if (start == -1)
					break;
				text = text.Remove(start, len);
				text = text.Insert(start, FindReplaceText);
				// The search resumes after the inserted text, so a replacement that contains the
				// search text is not matched again. For example, in "abc", replacing "b" with
				// "xbx" gives "axbxc", and the search then continues from index 4.
				start += FindReplaceText.Length;
				// A zero-length match inserts text without removing any, so start is moved one
				// more step to make progress.
				if (len == 0)
					start++;
				if (start > text.Length)
					break;
			}
			return text;
		}
		#endregion
	}
}
