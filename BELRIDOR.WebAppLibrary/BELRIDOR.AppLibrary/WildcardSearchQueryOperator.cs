/*
 * Answers a wildcard query by building one pattern list from the operator's text and gathering
 * every match that each of the query's databases returns for it into a single SearchResult.
 */
using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class WildcardSearchQueryOperator : SearchQueryOperator
	{
		public WildcardSearchQueryOperator(string t)
			: base(t)
		{
		}

		public override SearchResult Search(SearchQuery query)
		{
			SearchResult result = new SearchResult();
			// The flag passed is the negation of the query's MatchCase.
			PatternList patterns = Text.GetRegexListFromWildcardList(!query.MatchCase);
			foreach (ISearchDatabase db in query.Databases)
			{
				IEnumerable<SearchMatch> matches = db.LookupPattern(patterns);
				foreach (SearchMatch hit in matches)
				{
					result.Add(hit);
				}
			}

			return result;
		}
	}
}
