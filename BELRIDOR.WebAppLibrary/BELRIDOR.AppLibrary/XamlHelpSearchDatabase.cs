/*
 * Reads and writes a full-text search index kept as XML under a "SearchDatabase" root. The root
 * holds a Topics URL list, a Conditions list of ConditionSet strings, and Entries nested as S
 * (stem), P (phrase) and E (hit). On load, Cache resolves the topic URLs. Stems are parsed lazily
 * by AssureStems on the first lookup, and condition sets are parsed before the entries that point
 * to them by index. When building, AddFile and AddEntry fill the same in-memory maps. Uncache then
 * rewrites Entries and Conditions, storing each distinct condition set only once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{	
    public class XamlHelpSearchDatabaseHelpSystemFile
        :
        HelpSystemFile,
        ISearchDatabase,
        IWritableSearchDatabase
    {
        public IUrl DatabaseUrl
        {
            get { return SourceUrl; }
        }
        /// <summary>
        /// Gives -1 when Topics is empty. Topics must already be set by Cache or AddFile, because
        /// there is no null check here.
        /// </summary>
        public int LastTopicId
        {
            get { return Topics.Count - 1; }
        }
        public int NGramSize
        {
            get
            {
                return Root.GetInt( "NGramSize", 1 );
            }
        }
        public bool PreMerged
        {
            get
            {
                return Root.GetBool( "PreMerged", false );
            }
        }
        public SearchType SearchType
        {
            get
            {
                // "NGram" and "NGram1" both map to NGram1. A missing value or any unrecognised
                // value falls back to Stem.
                string value = Root.GetString( "SearchType", "Stem" );
                if ( value == "Stem" )
                    return SearchType.Stem;
                if ( value == "NGram" )
                    return SearchType.NGram1;
                if ( value == "NGram1" )
                    return SearchType.NGram1;
                if ( value == "NGram2" )
                    return SearchType.NGram2;
                if ( value == "NGram3" )
                    return SearchType.NGram3;
                return SearchType.Stem;
            }
        }

        /// <summary>
        /// A topic id stored in an entry is an index into this list.
        /// </summary>
        private IUrlList topics;
        private Dictionary<string,SearchDatabaseStem> stems;
        /// <summary>
        /// A position in this list is the condition index written as the fourth part of an entry's
        /// X attribute.
        /// </summary>
        private List<ConditionList> conditionTable;

        private void AssureLoadedChunk( SearchDatabaseStem sobj )
        {
            if ( sobj.Chunk != null)
                return;
        }
        /// <summary>
        /// This is a lazy iterator, so AssureStems and all filtering run only as the caller
        /// enumerates. A hit must have both its stem and its phrase matched by the patterns.
        /// ThrowOnAborted is checked for every entry, so a long scan can be stopped part way.
        /// Entries that the document compiler excludes by their conditions are skipped.
        /// </summary>
        public IEnumerable<SearchMatch> LookupPattern( PatternList regexes )
        {
            AssureStems();
            foreach ( SearchDatabaseStem sobj in Stems.Values )
            {
                if ( regexes.Matches( sobj.Stem ) )
                {
                    AssureLoadedChunk( sobj );
                    foreach ( SearchDatabasePhrase pobj in sobj.Phrases.Values )
                    {
                        if ( regexes.Matches( pobj.Phrase ) )
                        {
                            foreach ( SearchDatabaseEntry entry in pobj.Entries )
                            {
                                ExecContext.ThrowOnAborted();
                                if ( !HelpSystem.DocumentCompiler.Exclude( entry.Conditions ) )
                                    yield return new SearchMatch( this, pobj, entry );
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The stem must match a key exactly. An unknown stem ends the sequence with no matches
        /// rather than throwing.
        /// </summary>
        public IEnumerable<SearchMatch> LookupStem( string stem )
        {
            AssureStems();
            if ( !Stems.TryGetValue( stem, out SearchDatabaseStem sobj ) )
                yield break;
            AssureLoadedChunk( sobj );
            foreach ( SearchDatabasePhrase pobj in sobj.Phrases.Values )
                foreach ( SearchDatabaseEntry entry in pobj.Entries )
                {
                    ExecContext.ThrowOnAborted();
                    if ( !HelpSystem.DocumentCompiler.Exclude( entry.Conditions ) )
                        yield return new SearchMatch( this, pobj, entry );
                }

        }
        /// <summary>
        /// tid is the same number AddFile returned and the same number stored as TopicId.
        /// </summary>
        public IUrl LookupTopic( int tid )
        {
             return Topics[tid];
        }
        public IUrlList Topics 
        { 
            get => topics; 
            set => topics = value; 
        }
        private Dictionary<string, SearchDatabaseStem> Stems 
        { 
            get => stems;
            set => stems = value; 
        }
        private List<ConditionList> ConditionTable 
        { 
            get => conditionTable; 
            set => conditionTable = value; 
        }
        #region Compile

        public XamlHelpSearchDatabaseHelpSystemFile()
        {
            ConditionTable = new List<ConditionList>();
        }
        public override string RootTag
        {
            get { return "SearchDatabase"; }
        }

        /// <summary>
        /// The null check means stored entries are parsed only once. If AddEntry created Stems
        /// first, the entries in the XML are never read into memory.
        /// </summary>
        protected void AssureStems()
        {
            if ( Stems != null )
                return;
            Stems = new Dictionary<string,SearchDatabaseStem>();
            ConditionTable = new List<ConditionList>();
            // Condition sets are loaded before entries because each entry looks up its
            // ConditionTable item by index.
            XElement cond = Root.XElement( "Conditions" );
            if ( cond != null )
            {
                foreach ( XElement ccobj in cond.XElements( "ConditionSet" ) )
                {
                    ConditionList condition = new ConditionList( ccobj.Value );
                    ConditionTable.Add( condition );
                }
            }
            XElement entries = Root.XElement( "Entries" );
            if ( entries != null )
            {
                foreach ( XElement sobj in entries.XElements( "S" ) )
                {
                    SearchDatabaseStem stem = new SearchDatabaseStem();
                    stem.Stem = sobj.GetString( "T", "" );
                    stem.Chunk = sobj.GetString("C", null);
                    // A missing T attribute gives an empty key. A repeated stem replaces the
                    // earlier one in the map, and the same happens for a repeated phrase below.
                    Stems[stem.Stem] = stem;
                    foreach ( XElement pobj in sobj.XElements( "P" ) )
                    {
                        SearchDatabasePhrase phrase = new SearchDatabasePhrase();
                        phrase.Phrase = pobj.GetString( "T", "" );
                        stem.Phrases[phrase.Phrase] = phrase;
                        foreach ( XElement eobj in pobj.XElements( "E" ) )
                        {
                            SearchDatabaseEntry entry = new SearchDatabaseEntry();
                            // For example, X = "12:5:3:0" gives TopicId 12, WordIndex 5, Ranking 3
                            // and Conditions = ConditionTable[0]. X = "12:5:3" has no fourth part,
                            // so the index becomes -1 and Conditions is left unset. Any other
                            // missing part becomes 0.
                            String encoded = eobj.GetString( "X" );
                            StringList entrychunks = new StringList( encoded, StringParseMethod.Colon );
                            entry.TopicId = entrychunks.GetIntAt( 0, 0 );
                            entry.WordIndex = entrychunks.GetIntAt( 1, 0 );
                            entry.Ranking = entrychunks.GetIntAt( 2, 0 );
                            int conditionIndex = entrychunks.GetIntAt( 3, -1 );
                            if ( conditionIndex >= 0 )
                            {
                                entry.Conditions = ConditionTable[conditionIndex];
                            }
                            phrase.Entries.Add( entry );
                        }
                    }
                }
            }
        }

        protected override void Cache()
        {
            // If there is no Topics element, Topics keeps its current value, which may be null.
            XElement tlist = Root.XElement( "Topics" );
            if ( tlist != null )
            {
                Topics = tlist.GetResolvedUrls( SourceUrl );
            }
        }

        /// <summary>
        /// Returns the new topic's index, to be used as TopicId in its entries. The first file
        /// added to an empty list gets 0.
        /// </summary>
        public int AddFile( IUrl url )
        {
            if ( Topics == null )
                Topics = new IUrlList();
            Topics.Add( url );
            return Topics.Count - 1;
        }
        
        /// <summary>
        /// Stem and phrase buckets are created when first needed. The same entry added twice is
        /// stored twice.
        /// </summary>
        public void AddEntry( String phrase, String stem, SearchDatabaseEntry entry )
        {
            if ( Stems == null )
                Stems = new Dictionary<string, SearchDatabaseStem>();
            SearchDatabaseStem sobj;
            if ( !Stems.TryGetValue( stem, out sobj ) )
            {
                sobj = new SearchDatabaseStem();
                sobj.Stem = stem;
                Stems[stem] = sobj;
            }
            SearchDatabasePhrase pobj;
            if ( !sobj.Phrases.TryGetValue( phrase, out pobj ) )
            {
                pobj = new SearchDatabasePhrase();
                pobj.Phrase = phrase;
                sobj.Phrases[phrase] = pobj;
            }
            pobj.Entries.Add( entry );
        }

        protected override void Uncache()
        {
            // Stored entries must be loaded before the Entries element is cleared on the next
            // lines. Otherwise, writing back would drop them.
            AssureStems();
            Root.SetRelativeFileUrls( "Topics", Topics, SourceUrl );
            XElement entries = Root.AcquireElement( "Entries" );
            entries.RemoveNodes();
            // conddb maps a condition set's text to its index. An index is given out the first
            // time that text is seen, using the current count. For example, sets A, B, A get 0, 1,
            // 0, and only A and B are stored.
            Dictionary<string,int> conddb = new Dictionary<string,int>();
            List<ConditionList> condlist = new List<ConditionList>();
            if ( Stems != null )
            {
                foreach ( KeyValuePair<string, SearchDatabaseStem> skv in Stems )
                {
                    XElement selem = entries.AddElement( "S" );
                    selem.SetAttributeValue( "T", skv.Key );
                    foreach ( KeyValuePair<string, SearchDatabasePhrase> pkv in skv.Value.Phrases )
                    {
                        XElement pelem = selem.AddElement( "P" );
                        pelem.SetAttributeValue( "T", pkv.Key );
                        foreach ( SearchDatabaseEntry entry in pkv.Value.Entries )
                        {
                            int conditionIndex = -1;
                            // An entry with no conditions, or an empty condition list, is written
                            // with three parts only, and reads back with Conditions unset.
                            if ( entry.Conditions != null && entry.Conditions.Count > 0 )
                            {
                                String conditionString = entry.Conditions.ToString();
                                if ( !conddb.TryGetValue( conditionString, out conditionIndex ) )
                                {
                                    conditionIndex = conddb.Count;
                                    conddb[conditionString] = conditionIndex;
                                    condlist.Add( entry.Conditions );
                                }
                            }
                            String s = "{0}:{1}:{2}".Fmt( entry.TopicId, entry.WordIndex, entry.Ranking );
                            if ( conditionIndex >= 0 )
                                s += ":{0}".Fmt( conditionIndex );
                            XElement eelem = pelem.AddElement( "E" );
                            eelem.SetAttributeValue( "X", s );

                        }
                
                    }
                }
                // Conditions is written after the walk because condlist is complete only then. It
                // is written in index order, so AssureStems rebuilds ConditionTable with the same
                // indexes the entries use.
                XElement conds = Root.AcquireElement( "Conditions" );
                conds.RemoveNodes();
                foreach ( ConditionList condition in condlist )
                {
                    XElement eelem = conds.AddElement( "ConditionSet" );
                    eelem.Value = condition.ToString();
                }

            }
        }
        #endregion Compile
    }
}
