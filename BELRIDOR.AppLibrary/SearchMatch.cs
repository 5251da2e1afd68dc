using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// One hit of a search: a phrase found at a word position of a topic of a search database.
	/// </summary>
	public class SearchMatch
		{
		IUrl _mTopic;
		int _mRanking;

		#region Properties
		public ISearchDatabase Database { get; private set; }
		public int TopicId { get; set; }
		public string Phrase { get; set; }
		public int WordIndex { get; set; }

		/// <summary>The ranking the search database gives the entry</summary>
		public int Ranking
			{
			get { return _mRanking; }
			set
				{
				// ComputedRanking stays equal to the entry ranking plus any operator bonuses.
				// Setting Ranking from 0 to 5 adds 5, and changing it to 3 afterwards takes off 2,
				// so bonuses already added are kept.
				ComputedRanking += value - _mRanking;
				_mRanking = value;
				}
			}

		/// <summary>The ranking the query operators computed (the entry ranking plus their bonuses)</summary>
		public int ComputedRanking { get; set; }

		/// <summary>The ranking shown to the user: percent of the best match of the query</summary>
		public int UIRanking { get; set; }

		public IUrl Topic
			{
			get
				{
				// The topic is looked up only on first use and then cached, so changing TopicId
				// later does not change Topic.
				if (_mTopic == null)
					{
					_mTopic = Database.LookupTopic(TopicId);
					}
				return _mTopic;
				}
			}

		public string Title
			{
			get
				{
				IUrl topic = Topic;
				return topic == null ? null : topic.TitleOrNameWithoutExtension;
				}
			}
		#endregion
		#region Constructors
		public SearchMatch(ISearchDatabase database, int topicId)
			{
			Database = database;
			TopicId = topicId;
			}

		public SearchMatch(ISearchDatabase database, SearchDatabasePhrase phrase, SearchDatabaseEntry entry)
			: this(database, entry.TopicId)
			{
			Phrase = phrase.Phrase;
			WordIndex = entry.WordIndex;
			Ranking = entry.Ranking;
			}
		#endregion
		#region Methods
		/// <summary>True when this match is the word that directly follows the other match in the same topic</summary>
		public bool IsRightOf(SearchMatch other)
			{
			// Matches from different databases or different topics are never adjacent.
			return other != null &&
				Database == other.Database &&
				TopicId == other.TopicId &&
				WordIndex == other.WordIndex + 1;
			}
		#endregion
		}
	}
