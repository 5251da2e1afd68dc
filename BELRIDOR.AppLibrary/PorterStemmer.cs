namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// The Porter stemming algorithm (M.F. Porter, 1980): reduces an English word to its stem,
	/// so that "connect", "connected", "connecting" and "connection" share the stem "connect".
	/// Search databases are keyed on these stems. The algorithm is Lucene.Net's (Snowball) implementation.
	/// </summary>
	public class PorterStemmer : StemmerInterface
		{
		/// <summary>
		/// The stemmer holds the word as instance state between SetCurrent and Current, so calls on
		/// one instance must not overlap.
		/// </summary>
		readonly Lucene.Net.Tartarus.Snowball.Ext.PorterStemmer _mStemmer = new Lucene.Net.Tartarus.Snowball.Ext.PorterStemmer();

		/// <summary>Lower-case the term, then return its stem</summary>
		public string stemNoCaseTerm(string s)
			{
			// A null term yields null rather than an exception.
			if (s == null)
				{
				return null;
				}
			_mStemmer.SetCurrent(s.ToLowerInvariant());
			_mStemmer.Stem();
			return _mStemmer.Current;
			}
		}
	}
