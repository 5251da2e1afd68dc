/*
 * Defines query operators that each produce a SearchResult for one part of a search query. The
 * phrase operator splits its text into words and looks up each word's stem in every database the
 * query lists. It keeps only hits that sit directly to the right of a hit for the previous word,
 * and raises their ranking by how closely both words match the phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
    public abstract class SearchQueryOperator {

        #region Properties
        public string Text {
            get;
            private set;
        }
        #endregion
        #region Constructor
        public SearchQueryOperator(string t) {
            Text = t;
        }
        #endregion
        #region Methods
        public abstract SearchResult Search(SearchQuery query);
        #endregion
    }
    /// <summary>
    /// This is a "phrase" element.  It is actually a set of words
    /// </summary>
    public class PhraseSearchQueryOperator : SearchQueryOperator {

        #region Constructor
        public PhraseSearchQueryOperator(string t)
            : base(t) {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Results narrow word by word. Once no adjacent hits remain, the empty result is returned
        /// at once, and a phrase with no words gives an empty result.
        /// </summary>
        public override SearchResult Search(SearchQuery query) {
            StringList words = query.GetWordsInPhrase(Text);
            SearchResult pset = null;
            foreach (string word in words) {

                SearchResult nset = new SearchResult();

                string stem = query.Stem(word);
                foreach (ISearchDatabase searchdb in query.Databases) {
                    nset.AddRange(searchdb.LookupStem(stem));
                }

                if (pset == null) {
                    pset = nset;
                }
                else {
                    SearchResult filtered = ExtractAdjacentPhrases(query, pset, nset, words);
                    if((filtered == null)||(filtered.Count == 0)) {
                        return filtered;
                    }
                    pset = filtered;
                }
            }
            if (pset == null) {
                return new SearchResult();
            }
            return pset;
        }
        /// <summary>
        /// For each hit of the earlier words, only the first adjacent hit found in nset is kept.
        /// Its ranking gains 10000 when both phrases are in the word list as given, 8000 when
        /// ContainsNoCase finds both, and 5000 otherwise.
        /// </summary>
        private SearchResult ExtractAdjacentPhrases(SearchQuery query, SearchResult pset, SearchResult nset, StringList words) {
            if (nset == null) {
                return new SearchResult();
            }

            SearchResult finalset = new SearchResult();
            foreach (var pt in pset) {
                foreach (var nt in nset) {
                    if (nt.IsRightOf(pt)) {
                        if( (words.Contains(pt.Phrase)) &&(words.Contains(nt.Phrase))) {
                            nt.ComputedRanking += 10000;
                        }else if ((words.ContainsNoCase(pt.Phrase)) && (words.ContainsNoCase(nt.Phrase))) {
                            nt.ComputedRanking += 8000;
                        }
                        else {
                            nt.ComputedRanking += 5000;
                        }

                        finalset.Add(nt);
                        break;
                    }
                }
            }

            return finalset;
        }
        #endregion

    }
}
