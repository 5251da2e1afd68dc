using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// A phrase (a word as it stands in the topics) of a search database stem, with its entries.
	/// </summary>
	public class SearchDatabasePhrase
		{
		public string Phrase { get; set; }
		public List<SearchDatabaseEntry> Entries { get; private set; }
		public SearchDatabasePhrase()
			{
			// Entries is never null: it starts empty, and only this class can replace it.
			Entries = new List<SearchDatabaseEntry>();
			}
		}
	}
