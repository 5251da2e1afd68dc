using System;
using System.Collections.Generic;
using System.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// A search of the help search databases. The query text is parsed into operators:
	/// a "quoted phrase", a word with a wild*card, or a plain word. Each operator is run
	/// against the databases; a topic is found when every operator found it. The result
	/// holds one match per topic, ranked by the sum of the rankings of its matches.
	/// </summary>
	public class SearchQuery : Controller
		{
		StemmerInterface _mStemmer = new PorterStemmer();

		#region Properties
		/// <summary>The query as the user typed it</summary>
		public string QuerySource { get; private set; }
		public bool MatchCase { get; set; }
		public bool IncludeFileNames { get; set; }
		public List<ISearchDatabase> Databases { get; private set; }
		public SearchResult Result { get; private set; }

		/// <summary>
		/// The search type of the first database decides how the query is split for every database.
		/// With no databases, stem search is used.
		/// </summary>
		SearchType SearchType
			{
			get { return Databases.Count > 0 ? Databases[0].SearchType : SearchType.Stem; }
			}

		int NGramSize
			{
			get
				{
				switch (SearchType)
					{
					case SearchType.NGram1: return 1;
					case SearchType.NGram2: return 2;
					case SearchType.NGram3: return 3;
					default: return 0;
					}
				}
			}
		#endregion
		#region Constructor
		public SearchQuery(string source)
			{
			// A null query counts as empty, which parses to no operators and so to an empty
			// result.
			QuerySource = source ?? "";
			Databases = new List<ISearchDatabase>();
			Result = new SearchResult();
			}
		#endregion
		#region Methods
		/// <summary>Run the query against the databases; the ranked matches are also kept in Result</summary>
		public SearchResult Search(IEnumerable<ISearchDatabase> databases)
			{
			Databases = new List<ISearchDatabase>(databases);
			Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> found = null;
			// Operators are combined with AND: the hits of each one are intersected with the
			// topics found so far, and the loop stops as soon as no topic is left.
			foreach (SearchQueryOperator op in ParseOperators())
				{
				ExecContext.ThrowOnAborted();
				if (ExecContext.BackgroundWorker != null && ExecContext.BackgroundWorker.CancellationPending)
					{
					// A cancelled background search returns an empty result rather than a partial
					// one.
					found = null;
					break;
					}
				Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> hits = GroupByTopic(op.Search(this));
				found = (found == null) ? hits : Intersect(found, hits);
				if (found.Count == 0)
					{
					break;
					}
				}

			Result = new SearchResult();
			if (found != null)
				{
				// Ties in ranking fall back to topic ID, so equal matches keep a stable order.
				Result.AddRange(found.Values.OrderByDescending(m => m.ComputedRanking).ThenBy(m => m.TopicId));
				}
			int best = Result.Count > 0 ? Result[0].ComputedRanking : 0;
			foreach (SearchMatch m in Result)
				{
				// This is a percent of the best match, never below 1. Rankings 40 and 10 give 100
				// and 25, and 1 against 300 gives 1 rather than 0. If the best ranking is 0 or
				// less, every match shows 100.
				m.UIRanking = (best > 0) ? Math.Max(1, (int)Math.Round(100.0 * m.ComputedRanking / best)) : 100;
				}
			return Result;
			}

		/// <summary>The stem under which the search databases file a word</summary>
		public string Stem(string word)
			{
			// N-gram databases file words in lower case and unstemmed.
			if (NGramSize > 0)
				{
				return word.ToLowerInvariant();
				}
			return _mStemmer.stemNoCaseTerm(word);
			}

		/// <summary>The words of a phrase, in order (the n-grams of its words for an n-gram database)</summary>
		public StringList GetWordsInPhrase(string phrase)
			{
			StringList words = new StringList();
			int n = NGramSize;
			foreach (string word in SplitWords(phrase))
				{
				// With n = 3, "index" gives "ind", "nde" and "dex". A word no longer than n is
				// kept whole.
				if (n == 0 || word.Length <= n)
					{
					words.Add(word);
					continue;
					}
				for (int i = 0; i + n <= word.Length; i++)
					{
					words.Add(word.Substring(i, n));
					}
				}
			return words;
			}

		List<SearchQueryOperator> ParseOperators()
			{
			List<SearchQueryOperator> ops = new List<SearchQueryOperator>();
			string s = QuerySource;
			int i = 0;
			while (i < s.Length)
				{
				if (s[i] == '"')
					{
					// An unclosed quote takes the rest of the query as the phrase.
					int end = s.IndexOf('"', i + 1);
					if (end < 0)
						{
						end = s.Length;
						}
					string phrase = s.Substring(i + 1, end - i - 1);
					// A quote holding no letters or digits adds no operator.
					if (SplitWords(phrase).Count > 0)
						{
						ops.Add(new PhraseSearchQueryOperator(phrase));
						}
					// This skips the closing quote. For an unclosed quote it moves past the end,
					// which ends the loop.
					i = end + 1;
					}
				else if (char.IsWhiteSpace(s[i]))
					{
					i++;
					}
				else
					{
					int start = i;
					// A quote ends a plain token, so a phrase may follow a word with no space
					// between them.
					while (i < s.Length && s[i] != '"' && !char.IsWhiteSpace(s[i]))
						{
						i++;
						}
					string token = s.Substring(start, i - start);
					// A token holding '*' is passed whole, punctuation included, to the wildcard
					// operator.
					if (token.Any(IsWildcard))
						{
						ops.Add(new WildcardSearchQueryOperator(token));
						continue;
						}
					foreach (string word in SplitWords(token))
						{
						// In an n-gram database, a longer word becomes a phrase of its n-grams, so
						// the grams have to be found in order.
						if (NGramSize > 0 && word.Length > NGramSize)
							{
							ops.Add(new PhraseSearchQueryOperator(word));
							}
						else
							{
							ops.Add(new WordSearchQueryOperator(word));
							}
						}
					}
				}
			return ops;
			}

		static List<string> SplitWords(string text)
			{
			List<string> words = new List<string>();
			int i = 0;
			while (i < text.Length)
				{
				// Anything that is not a letter or digit separates words: "e-mail" gives "e" and
				// "mail".
				if (!IsWordChar(text[i]))
					{
					i++;
					continue;
					}
				int start = i;
				while (i < text.Length && IsWordChar(text[i]))
					{
					i++;
					}
				words.Add(text.Substring(start, i - start));
				}
			return words;
			}

		static bool IsWordChar(char c)
			{
			return char.IsLetterOrDigit(c);
			}

		// The wildcard operator's patterns (GetRegexListFromWildcardList) know '*' only
		static bool IsWildcard(char c)
			{
			return c == '*';
			}

		// One match per topic: the best one, carrying the sum of the rankings of all matches of the topic.
		static Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> GroupByTopic(SearchResult matches)
			{
			Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> best = new Dictionary<Tuple<ISearchDatabase, int>, SearchMatch>();
			Dictionary<Tuple<ISearchDatabase, int>, int> total = new Dictionary<Tuple<ISearchDatabase, int>, int>();
			if (matches == null)
				{
				return best;
				}
			foreach (SearchMatch m in matches)
				{
				Tuple<ISearchDatabase, int> key = Tuple.Create(m.Database, m.TopicId);
				SearchMatch b;
				if (!best.TryGetValue(key, out b))
					{
					best[key] = m;
					total[key] = m.ComputedRanking;
					continue;
					}
				total[key] += m.ComputedRanking;
				if (m.ComputedRanking > b.ComputedRanking)
					{
					best[key] = m;
					}
				}
			foreach (KeyValuePair<Tuple<ISearchDatabase, int>, int> kv in total)
				{
				// The best match of each topic carries the sum of all its matches. Rankings 3 and
				// 5 for one topic keep the match ranked 5, now carrying 8.
				best[kv.Key].ComputedRanking = kv.Value;
				}
			return best;
			}

		// The topics found by both, with the best match of the two carrying both rankings.
		static Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> Intersect(Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> a, Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> b)
			{
			Dictionary<Tuple<ISearchDatabase, int>, SearchMatch> result = new Dictionary<Tuple<ISearchDatabase, int>, SearchMatch>();
			foreach (KeyValuePair<Tuple<ISearchDatabase, int>, SearchMatch> kv in a)
				{
				SearchMatch other;
				if (!b.TryGetValue(kv.Key, out other))
					{
					continue;
					}
				// The stronger match of the two is kept and carries the total. 4 and 7 keep the
				// match ranked 7, which now carries 11.
				SearchMatch m = (other.ComputedRanking > kv.Value.ComputedRanking) ? other : kv.Value;
				m.ComputedRanking = kv.Value.ComputedRanking + other.ComputedRanking;
				result[kv.Key] = m;
				}
			return result;
			}
		#endregion
		}
	}
