using System;
using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  // ["text"]
  public class PhraseSearchQueryOperator : SearchQueryOperator
  {
    public PhraseSearchQueryOperator(string t) : base(t) { }

    /// <summary>
    /// Each word's matches are narrowed to those directly after the previous word's surviving
    /// matches. No words yields an empty result.
    /// </summary>
    public override SearchResult Search(SearchQuery query)
    {
      StringList words = query.GetWordsInPhrase(this.Text);
      SearchResult result = null;
      foreach (var word in words)
      {
        SearchResult nset = new SearchResult();
        string nstem = query.Stem(word);
        foreach (var db in query.Databases)
        {
          List<SearchMatch> list = new List<SearchMatch>();
          nset.AddRange(db.LookupStem(nstem));
        }
        // finish first lookup
        if (result == null)
        {
          result = nset;
        }
        // now look for phrases starting with result and appearing just before words of nset
        else
        {
          SearchResult r = ExtractAdjacentPhrases(query, result, nset, words);
          // The chain is broken, so no later word can restore a match. Stop early.
          if (r == null || r.Count == 0) return r;
          result = r;
        }

      }
      if (result == null) return new SearchResult();
      return result;
    }
    // Let pset contain matches to a search phrase
    // Let nset contain matches to the next word in the search phrase
    // We extract from nset all matches that come directly after matches in pset.
    // This implements the "" operator by concatenating the result of another search.

    private SearchResult ExtractAdjacentPhrases(SearchQuery query, SearchResult pset, SearchResult nset, StringList words)
    {
      if (nset == null) return new SearchResult();
      SearchResult result = new SearchResult();
      foreach (var pm in pset)
      {
        foreach (var nm in nset)
        {
          if (nm.IsRightOf(pm))
          {
            // The adjacency bonus is 10000 when both phrases match exactly, 8000 when they match
            // ignoring case, and 5000 otherwise. The bonus is added once per adjacent pair and
            // accumulates across steps.
            if (words.Contains(pm.Phrase) && words.Contains(nm.Phrase))
            {
              nm.ComputedRanking += 10000;
            }
            else if (words.ContainsNoCase(pm.Phrase) && words.ContainsNoCase(nm.Phrase))
            {
              nm.ComputedRanking += 8000;
            }
            else
            {
              nm.ComputedRanking += 5000;
            }
            result.Add(nm);
            // For each previous match, only the first following match is kept.
            break;
          }
        }
      }
      return result;
    }
  }
}
