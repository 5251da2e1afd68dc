/*
 * Looks up the stemmed word in each database and raises the ranking of hits whose phrase matches
 * the original word.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class WordSearchQueryOperator : SearchQueryOperator
	{
		public WordSearchQueryOperator(string t)
			: base(t)
		{
		}

		public override SearchResult Search(SearchQuery query)
		{
			string stem = query.Stem(Text);
			SearchResult result = new SearchResult();
			foreach (ISearchDatabase db in query.Databases)
			{
				foreach (SearchMatch hit in db.LookupStem(stem))
				{
					if (hit.Phrase == Text)
					{
						// Bonuses are added to the hit object itself: 500 for an exact match and
						// 450 for a case-insensitive match.
						hit.ComputedRanking += 500;
					}
					else if (hit.Phrase.EqualsIgnoreCase(Text))
					{
						hit.ComputedRanking += 450;
					}
					else if (Text.Length == stem.Length + 1)
					{
						// Neither phrase test matched, but the text is exactly one character
						// longer than its stem, for example 4 versus 3, so the hit gains 10.
						hit.ComputedRanking += 10;
					}

					result.Add(hit);
				}
			}

			return result;
		}
	}
}
