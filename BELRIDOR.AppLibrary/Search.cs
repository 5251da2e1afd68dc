/*
 * Runs one wildcard query against each database listed in the query and gathers all matches into a
 * single SearchResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.CodeDom.Compiler;
using System.Windows.Markup;
using System.Windows.Baml2006;

namespace BELRIDOR.AppLibrary
{
    public class WildcardSearchQueryOperator : SearchQueryOperator
    {
        public WildcardSearchQueryOperator(string t) : base(t) 
        {
        }

        public override SearchResult Search(SearchQuery query)
        {
            SearchResult sr = new SearchResult();

            // The pattern list is built once per search and is given the inverse of MatchCase.
            PatternList pl = Text.GetRegexListFromWildcardList(!query.MatchCase);
            foreach (ISearchDatabase db in query.Databases)
            {
                IEnumerable<SearchMatch> lst;
                // A SearchIndex does its own wildcard lookup, which also honours IncludeFileNames.
                // Other databases match only against the prebuilt pattern list, so the file-name
                // flag never reaches them.
                if (db is SearchIndex)
                    lst = (db as SearchIndex).LookupWildcard(Text, query.MatchCase, query.IncludeFileNames);
                else
                    lst = db.LookupPattern(pl);

                foreach (var sm in lst)
                    sr.Add(sm);
            }
            return sr;
        }
    }
}
