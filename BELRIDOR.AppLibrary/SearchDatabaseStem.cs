/*
 * Holds one stem with its chunk and a phrase dictionary keyed by string; the constructor creates
 * the dictionary empty so callers can add to it right away.
 */
using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class SearchDatabaseStem
		{
		public Dictionary<string, SearchDatabasePhrase> Phrases;
		public string Stem { get; set; }
		public string Chunk { get; set; }
		public SearchDatabaseStem()
			{
			Phrases = new Dictionary<string, SearchDatabasePhrase>();
			}
		}
	}
