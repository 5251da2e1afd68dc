/*
 * Implements a full-text search index kept as XML under a SearchDatabase root: a list of topic
 * URLs, plus stems mapped to phrases and then to entries. Each entry holds a topic id, a word
 * index, a ranking and an optional condition set. AddFile and AddEntry build the index in memory,
 * and Uncache writes it to the Entries and Conditions elements, storing each distinct condition
 * list once and referring to it by index. For reading, Cache resolves the topic URLs, and
 * AssureStems parses the entries once on first use. LookupStem and LookupPattern yield matches
 * lazily, honour abort requests and skip entries the help system's compiler excludes.
 */
using System.Collections.Generic;

using System.Windows.Documents;
using System.Xml.Linq;


using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class XamlHelpSearchDatabaseHelpSystemFile : HelpSystemFile, ISearchDatabase, IWritableSearchDatabase
	{
		#region IWritableSearchDatabase methods

		/// <summary>
		/// The returned index is the new topic's id: after two files have been added, the third
		/// returns 2, and LookupTopic(2) gives its URL back.
		/// </summary>
		public int AddFile(IUrl url)
		{
			if (Topics == null) Topics = new IUrlList();
			Topics.Add(url);
			return Topics.Count - 1;
		}

		/// <summary>
		/// Creates the stem and phrase records on first use. Entries are appended, so adding the
		/// same entry twice stores it twice.
		/// </summary>
		public void AddEntry(string phrase, string stem, SearchDatabaseEntry entry)
		{
			if (Stems == null) Stems = new Dictionary<string, SearchDatabaseStem>();

			SearchDatabaseStem sobj;
			if (!Stems.TryGetValue(stem, out sobj))
			{
				sobj = new SearchDatabaseStem();
				sobj.Stem = stem;
				Stems[stem] = sobj;
			}
			
			SearchDatabasePhrase pobj;
			if (!sobj.Phrases.TryGetValue(phrase, out pobj))
			{
				pobj = new SearchDatabasePhrase();
				pobj.Phrase = phrase;
				sobj.Phrases[phrase] = pobj;
			}
			pobj.Entries.Add(entry);
		}
		#endregion // IWritableSearchDatabase methods
		#region HelpSystemFile overrides

		protected override void Uncache()
		{
			Root.SetRelativeFileUrls("Topics", Topics, SourceUrl);

			// Parses any stored entries into Stems before the Entries element is emptied; without
			// this, saving a loaded but unqueried database would drop all of its entries.
			AssureStems();
			XElement Entries = Root.AcquireElement("Entries");
			Entries.RemoveNodes();

			// Condition lists are deduplicated by their text, so two entries whose lists print
			// identically share one index.
			Dictionary<string, int> CondTableIndex = new Dictionary<string, int>();
			List<ConditionList> CondTable = new List<ConditionList>();

			if (Stems != null)
			{
				foreach (KeyValuePair<string, SearchDatabaseStem> Kvp in Stems)
				{
					XElement S = Entries.AddElement("S");
					S.SetAttributeValue("T", Kvp.Key);

					foreach (KeyValuePair<string, SearchDatabasePhrase> Kvp1 in Kvp.Value.Phrases)
					{
						XElement P = S.AddElement("P");
						P.SetAttributeValue("T", Kvp1.Key);

						foreach (SearchDatabaseEntry E in Kvp1.Value.Entries)
						{
							int CondIndex = -1;

							if (E.Conditions != null)
							{
								if (E.Conditions.Count > 0)
								{
									string CondText = E.Conditions.ToString();
									if (!CondTableIndex.TryGetValue(CondText, out CondIndex))
									{
										// The new index equals the count before insertion, so
										// indexes run 0, 1, 2 in order of first appearance,
										// matching the order in which CondTable is written below.
										CondIndex = CondTableIndex.Count;
										CondTableIndex[CondText] = CondIndex;
										CondTable.Add(E.Conditions);
									}
								}
							}
							
							// For topic 3, word 17, ranking 5 and condition set 0, X becomes
							// "3:17:5:0"; with a null or empty condition list the fourth field is
							// left out.
							string Attr1 = "{0}:{1}:{2}".Fmt(E.TopicId, E.WordIndex, E.Ranking);

							string Attr = Attr1;
							if (CondIndex >= 0) Attr += ":{0}".Fmt(CondIndex);


							XElement Ent = P.AddElement("E");
							Ent.SetAttributeValue("X", Attr);
						}
					}
				}

				XElement Conditions = Root.AcquireElement("Conditions");
				Conditions.RemoveNodes();

				foreach (ConditionList E in CondTable)
				{
					XElement CondSet = Conditions.AddElement("ConditionSet");
					CondSet.Value = E.ToString();
				}
			}
		}
		#endregion // HelpSystemFile overrides

		#region ISearchDatabase methods

		public IUrl DatabaseUrl
		{
			get
			{
				return SourceUrl;
			}
		}

		public int LastTopicId
		{
			get
			{
				// Returns -1 when no topics are listed.
				return Topics.Count - 1;
			}
		}

		public int NGramSize
		{
			get
			{
				return Root.GetInt("NGramSize", 1);
			}
		}

		public bool PreMerged
		{
			get
			{
				return Root.GetBool("PreMerged", false);
			}
		}

		public SearchType SearchType
		{
			get
			{
				// An unrecognized value falls back to Stem, and "NGram" is read as NGram1.
				string s = Root.GetString("SearchType", SearchType.Stem.ToString());
				if (s == "Stem")
                {
					return AppLibrary.SearchType.Stem;
                }
				if (s == "NGram")
				{
					return AppLibrary.SearchType.NGram1;
				}
				if (s == "NGram1")
				{
					return AppLibrary.SearchType.NGram1;
				}
				if (s == "NGram2")
				{
					return AppLibrary.SearchType.NGram2;
				}
				if (s == "NGram3")
				{
					return AppLibrary.SearchType.NGram3;
				}
				return AppLibrary.SearchType.Stem;
			}
		}

		void AssureLoadedChunk(SearchDatabaseStem sobj)
		{
			string chunk = sobj.Chunk;
			if (chunk == null) return;
		}

		/// <summary>
		/// A stem must match first, and then each of its phrases is matched separately; only
		/// entries under matching phrases are yielded.
		/// </summary>
		public IEnumerable<SearchMatch> LookupPattern(PatternList regexes)
		{
			AssureStems();
			foreach (SearchDatabaseStem sobj in Stems.Values)
			{
				bool match = regexes.Matches(sobj.Stem);
				if (match)
				{
					AssureLoadedChunk(sobj);
					foreach (SearchDatabasePhrase phrase in sobj.Phrases.Values)
					{
						match = regexes.Matches(phrase.Phrase);
						if (match)
						{
							foreach (SearchDatabaseEntry e in phrase.Entries)
							{
								// The abort check runs once per entry, so a long lookup can be
								// stopped between any two results.
								ExecContext.ThrowOnAborted();

								// Condition filtering applies only when the file belongs to a help
								// system; otherwise every entry is yielded.
								if (HelpSystem != null && HelpSystem.DocumentCompiler.Exclude(e.Conditions)) continue;

								yield return new SearchMatch(this, phrase, e);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An exact stem lookup: an unknown stem yields nothing, and a known one yields the entries
		/// from all of its phrases.
		/// </summary>
		public IEnumerable<SearchMatch> LookupStem(string stem)
		{
			AssureStems();
			SearchDatabaseStem sobj;
			if (Stems.TryGetValue(stem, out sobj))
			{
				AssureLoadedChunk(sobj);
				foreach (SearchDatabasePhrase phrase in sobj.Phrases.Values)
				{
					foreach (SearchDatabaseEntry e in phrase.Entries)
					{
						ExecContext.ThrowOnAborted();

						if (HelpSystem != null && HelpSystem.DocumentCompiler.Exclude(e.Conditions)) continue;
						
						yield return new SearchMatch(this, phrase, e);
					}
				}
			}
		}

		public IUrl LookupTopic(int tid)
		{
			return Topics[tid];
		}

		#endregion // ISearchDatabase methods
		#region Methods

		protected void AssureStems()
		{
			// A non-null Stems means the entries are already parsed, so this runs only once per
			// instance unless Stems is reset.
			if (Stems != null) return;

			Stems = new Dictionary<string, SearchDatabaseStem>();
			ConditionTable = new List<ConditionList>();

			// The condition table is built before the entries, because each entry refers to a
			// condition set by its position in this list.
			XElement XConditions = Root.XElement("Conditions");
			if (XConditions != null)
			{
				foreach (XElement X in XConditions.XElements("ConditionSet"))
				{
					ConditionList CL = new ConditionList(X.Value);
					ConditionTable.Add(CL);
				}
			}

			XElement Entries = Root.XElement("Entries");
			if (Entries != null)
			{
				foreach (XElement XS in Entries.XElements("S"))
				{
					SearchDatabaseStem sobj = new SearchDatabaseStem();
					sobj.Stem = XS.GetString("T", "");
					sobj.Chunk = XS.GetString("C", null);
					// A stem with no T attribute gets an empty key, and a repeated stem replaces
					// the earlier record.
					Stems[sobj.Stem] = sobj;

					foreach (XElement XP in XS.XElements("P"))
					{
						SearchDatabasePhrase pobj = new SearchDatabasePhrase();
						pobj.Phrase = XP.GetString("T", "");
						sobj.Phrases[pobj.Phrase] = pobj;

						foreach (XElement XE in XP.XElements("E"))
						{
							SearchDatabaseEntry entry = new SearchDatabaseEntry();
							string EntrySpec = XE.GetString("X");

							// Missing fields default to 0, and a missing condition index defaults
							// to -1: "3:17:5" is read as topic 3, word 17, ranking 5 and no
							// conditions.
							StringList EntryComponents = new StringList(EntrySpec, StringParseMethod.Colon);
							entry.TopicId = EntryComponents.GetIntAt(0, 0);
							entry.WordIndex = EntryComponents.GetIntAt(1, 0);
							entry.Ranking = EntryComponents.GetIntAt(2, 0);
							int CondIndex = EntryComponents.GetIntAt(3, -1);
							if (CondIndex >= 0) entry.Conditions = ConditionTable[CondIndex];
							
							pobj.Entries.Add(entry);
						}
					}
				}
			}
		}
		#endregion // Methods
		#region HelpSystemFile overrides

		protected override void Cache()
		{
			// Only topics are loaded here; stems and entries wait for AssureStems.
			XElement XTopics = Root.XElement("Topics");
			if (XTopics != null)
			{
				Topics = XTopics.GetResolvedUrls(SourceUrl);
			}
		}

		public IUrlList Topics { get; set; }
		Dictionary<string, SearchDatabaseStem> Stems { get; set; }
		List<ConditionList> ConditionTable { get; set; }

		#endregion // HelpSystemFile overrides
		#region Constructors
		
		public XamlHelpSearchDatabaseHelpSystemFile()
		{
			ConditionTable = new List<ConditionList>();
			NewLineOnAttributes = false;
			Indent = false;
		}
		#endregion // Constructors
		#region Saveable overrides

		public override string RootTag
		{
			get { return "SearchDatabase"; }
		}
		#endregion // Saveable overrides
	}
}
