using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The Word Search can be a phrase.
	/// </summary>
	public class WordSearchQueryOperator : SearchQueryOperator
	{
		public WordSearchQueryOperator(string t)
			: base(t)
		{
		}

		public override SearchResult Search(SearchQuery query)
		{
			string stem = query.Stem(this.Text);
			SearchResult result = new SearchResult();
			foreach (ISearchDatabase sd in query.Databases)
			{
				foreach (SearchMatch match in sd.LookupStem(stem))
				{
					// All matches share the stem. An exact phrase gets +500, a case-insensitive
					// match +450, and text one character longer than its stem +10; ComputedRanking
					// changes on the returned match objects.
					if (match.Phrase == this.Text)
					{
						// Increases the ranking
						match.ComputedRanking += 500;
					}
					else if (match.Phrase.EqualsIgnoreCase(this.Text))
					{
						// increases the ranking a little less
						match.ComputedRanking += 450;
					}
					else if (this.Text.Length == stem.Length + 1)
					{
						// Short words without much info go to the back
						match.ComputedRanking += 10;
					}
					result.Add(match);
				}
			}
			return result;
		}
	}
}
