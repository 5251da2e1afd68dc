using System.Collections.Generic;
using System.Xml.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The search database of a Flare help system (its "SearchDatabase" file). The root carries
	/// SearchType and NGramSize, lists the topics as Url elements (Source, Title; a topic id is
	/// the position of its Url) and the chunk files as Chunk elements (Link). A chunk holds
	/// stem elements (n), each with its phr elements (n), each with its ent elements:
	/// t = topic id, w = word position, r = ranking.
	/// </summary>
	public class FlareSearchDatabaseHelpSystemFile : HelpSystemFile, ISearchDatabase
	{
		#region Properties

		public IUrl DatabaseUrl { get { return SourceUrl; } }

		/// <summary>
		/// Topic ids are positions in Topics, so this is Count - 1, and -1 when there are no
		/// topics.
		/// </summary>
		public int LastTopicId { get { return Topics.Count - 1; } }

		public int NGramSize { get { return Root.GetInt("NGramSize", 1); } }

		public SearchType SearchType
		{
			get
			{
				string s = Root.GetString("SearchType", "Stem");
				// "NGram" means NGram1; any other unknown value falls back to Stem.
				if (s == "NGram" || s == "NGram1") return SearchType.NGram1;
				if (s == "NGram2") return SearchType.NGram2;
				if (s == "NGram3") return SearchType.NGram3;
				return SearchType.Stem;
			}
		}

		public IUrlList Topics { get; private set; }

		Dictionary<string, SearchDatabaseStem> Stems { get; set; }

		#endregion
		#region ISearchDatabase methods

		/// <summary>
		/// Both the stem and the phrase must match. The abort check runs before every yielded
		/// entry.
		/// </summary>
		public IEnumerable<SearchMatch> LookupPattern(PatternList regexes)
		{
			AssureStems();
			foreach (SearchDatabaseStem sobj in Stems.Values)
			{
				if (!regexes.Matches(sobj.Stem)) continue;
				foreach (SearchDatabasePhrase pobj in sobj.Phrases.Values)
				{
					if (!regexes.Matches(pobj.Phrase)) continue;
					foreach (SearchDatabaseEntry entry in pobj.Entries)
					{
						ExecContext.ThrowOnAborted();
						yield return new SearchMatch(this, pobj, entry);
					}
				}
			}
		}

		public IEnumerable<SearchMatch> LookupStem(string stem)
		{
			AssureStems();
			SearchDatabaseStem sobj;
			// An unknown stem yields nothing.
			if (!Stems.TryGetValue(stem, out sobj)) yield break;
			foreach (SearchDatabasePhrase pobj in sobj.Phrases.Values)
			{
				foreach (SearchDatabaseEntry entry in pobj.Entries)
				{
					ExecContext.ThrowOnAborted();
					yield return new SearchMatch(this, pobj, entry);
				}
			}
		}

		public IUrl LookupTopic(int tid)
		{
			// tid must lie in 0..LastTopicId.
			return Topics[tid];
		}

		#endregion
		#region Methods

		protected override void Cache()
		{
			Topics = new IUrlList();
			// Stems are cleared so the next lookup reads them again from the freshly loaded file.
			Stems = null;
			foreach (XElement x in Root.XDescendants("Url"))
			{
				Url u = (Url)x.GetRootUrl("Source", RootFolder, SourceUrl);
				if (u != null) u.Title = x.GetString("Title", null);
				// Null urls are added too, so each position keeps matching its topic id.
				Topics.Add(u);
			}
		}

		/// <summary>
		/// Loads stems from the root and then from every chunk, once, on the first lookup.
		/// </summary>
		void AssureStems()
		{
			if (Stems != null) return;
			Stems = new Dictionary<string, SearchDatabaseStem>();
			LoadStems(Root);
			foreach (XElement chunk in Root.XDescendants("Chunk"))
			{
				IUrl u = chunk.GetResolvedUrl("Link", SourceUrl);
				if (u == null) continue;
				XmlFile x = new XmlFile();
				x.Load(u);
				LoadStems(x.Root);
			}
		}

		void LoadStems(XElement src)
		{
			foreach (XElement sx in src.XElements("stem"))
			{
				string stem = sx.GetString("n", "");
				SearchDatabaseStem sobj;
				// A stem or phrase repeated across chunks is merged, and its entries are appended.
				if (!Stems.TryGetValue(stem, out sobj))
				{
					sobj = new SearchDatabaseStem();
					sobj.Stem = stem;
					Stems[stem] = sobj;
				}
				foreach (XElement px in sx.XElements("phr"))
				{
					string phrase = px.GetString("n", "");
					SearchDatabasePhrase pobj;
					if (!sobj.Phrases.TryGetValue(phrase, out pobj))
					{
						pobj = new SearchDatabasePhrase();
						pobj.Phrase = phrase;
						sobj.Phrases[phrase] = pobj;
					}
					foreach (XElement ex in px.XElements("ent"))
					{
						SearchDatabaseEntry entry = new SearchDatabaseEntry();
						// Missing attributes read as 0.
						entry.TopicId = ex.GetInt("t", 0);
						entry.WordIndex = ex.GetInt("w", 0);
						entry.Ranking = ex.GetInt("r", 0);
						pobj.Entries.Add(entry);
					}
				}
			}
		}

		#endregion
	}
}
