/*
 * A search index record that links a word index, a ranking and a topic id, with an optional list
 * of conditions. ToString formats the three numbers and appends the conditions only when they are
 * set.
 */
using System.Windows;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class SearchDatabaseEntry
    {
        public int WordIndex
        {
            get;
            set;
        }

        public int Ranking
        {
            get;
            set;
        }

        public int TopicId
        {
            get;
            set;
        }

        public ConditionList Conditions
        {
            get;
            set;
        }

        public SearchDatabaseEntry()
        {
        }

        public override string ToString()
        {
            string ret = "word: {0}, ranking: {1}, topic: {2}".Fmt(this.WordIndex, this.Ranking, this.TopicId);
            // Null Conditions are left out of the text rather than shown as empty.
            if (this.Conditions != null) ret += ", conditions: " + this.Conditions;
            return ret;
        }
    }
}
