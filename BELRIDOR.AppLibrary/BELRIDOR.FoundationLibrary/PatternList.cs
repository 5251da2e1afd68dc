using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BELRIDOR.FoundationLibrary
{
	/// <summary>
	/// A normal List - where the items are Regex patterns to check for matches against.
	/// </summary>
	public class PatternList : List<Regex>
	{
		/// <summary>
		/// Checks for matches against the list of patterns the PatternList maintains.
		/// </summary>
		/// <param name="s">The string to look for matches against the patterns.</param>
		/// <returns>True - if matched, false if not.</returns>
		public bool Matches(string s)
		{
			// Patterns are tried in list order and the first success returns. An empty list never
			// matches, and a null string throws from Regex.Match.
			foreach (Regex pattern in this)
			{
				Match candidate = pattern.Match(s);
				if (candidate.Success)
				{
					return true;
				}
			}
			return false;
		}
	}
}
