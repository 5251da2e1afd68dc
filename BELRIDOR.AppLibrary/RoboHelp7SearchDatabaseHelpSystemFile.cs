/*
 * Stem-based search database over a RoboHelp 7 full-text index, loaded lazily. AssureLoadedTopics
 * reads the topic list from whftdata0.xml and registers one unloaded chunk file per chunkinfo
 * element of this file's own root, keyed by the first and last stem it covers. LookupStem parses
 * only the chunks whose range covers the requested stem, LookupPattern parses all of them, and
 * both yield one SearchMatch per topic entry while checking for abort. Each chunk key becomes a
 * stem holding a single phrase equal to the stem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class RoboHelp7SearchDatabaseHelpSystemFile :
        HelpSystemFile,
        ISearchDatabase
    {

        #region Search

        public IUrl DatabaseUrl { get { return SourceUrl; } }

        /// <summary>
        /// Topic ids are positions in Topics, so 10 topics give a last id of 9.
        /// </summary>
        public int LastTopicId { get { return Topics.Count - 1; } }

        public int NGramSize { get { return 1; } }

        public SearchType SearchType { get { return SearchType.Stem; } }

        /// <summary>
        /// Stem text to its entry, filled chunk by chunk as chunks are parsed.
        /// </summary>
        private Dictionary<string, SearchDatabaseStem> Stems { get; set; }

        /// <summary>
        /// Each key holds the inclusive First..Last stem range of a chunk; the file's Document
        /// stays null until the chunk is parsed.
        /// </summary>
        private Dictionary<SearchTuple, XmlFile> StemChunks { get; set; }

        private bool AllChunksLoaded { get; set; }

        public RoboHelp7SearchDatabaseHelpSystemFile()
        {

        }

        private void AssureLoadedTopics()
        {
            // A non-null Topics marks the whole setup as done, so the dictionaries and topic list
            // are built once.
            if (Topics != null)
                return;

            Stems = new Dictionary<string, SearchDatabaseStem>();
            StemChunks = new Dictionary<SearchTuple, XmlFile>();
            Topics = new IUrlList();

            var topicsFile = new XmlFile();
            var url = new Url(BaseFolder, "whftdata0.xml");
            topicsFile.Load(url);

            Topics = new IUrlList();

            foreach (var element in topicsFile.Root.XElements("topic"))
            {
                // A topic's index in Topics is its id, so the order of topic elements defines the
                // ids found in the chunks.
                var u = (Url)element.GetUrl("url", ContentFolder);
                u.Title = element.GetString("name");
                Topics.Add(u);
            }

            foreach (var element in Root.XElements("chunkinfo"))
            {
                var sourceUrl = element.GetResolvedUrl("url", SourceUrl);
                // A missing first or last attribute falls back to "a".
                var first = element.GetString("first", "a");
                var last = element.GetString("last", "a");
                var file = new XmlFile();
                file.SourceUrl = sourceUrl;
                var tuple = new SearchTuple()
                {
                    First = first,
                    Last = last
                };
                // Only the SourceUrl is set here; the chunk is parsed later by AssureLoadedChunk.
                StemChunks[tuple] = file;
            }

        }

        private void AssureAllLoadedChunks()
        {
            if (AllChunksLoaded)
                return;

            foreach (var file in StemChunks.Keys)
            {
                AssureLoadedChunk(StemChunks[file]);
            }

            // Set after every chunk is parsed, which also lets LookupStem skip its range checks.
            AllChunksLoaded = true;
        }

        private void AssureLoadedChunk(XmlFile file)
        {
            // A loaded Document means the chunk was already parsed, so each chunk is read at most
            // once.
            if (file.Document != null)
                return;

            file.Load(file.SourceUrl);

            foreach (var element in file.Root.XElements("key"))
            {
                var k = element.GetString("name");
                // The element text is a comma-separated list of topic ids, e.g. "3,17" yields two
                // entries with TopicId 3 and 17.
                var v = new StringList(element.Value, StringParseMethod.Comma);
                var nobj = new SearchDatabaseStem();
                nobj.Stem = k;
                // A stem that appears in two chunks is replaced by the later chunk's entry.
                Stems[k] = nobj;
                var pobj = new SearchDatabasePhrase();
                pobj.Phrase = k;
                nobj.Phrases[k] = pobj;

                foreach (var s in v)
                {
                    var obj = new SearchDatabaseEntry();
                    obj.TopicId = s.GetIntValue(0);
                    pobj.Entries.Add(obj);
                }
            }
        }

        /// <summary>
        /// As an iterator, nothing is loaded until the caller starts enumerating. Both the stem and
        /// its phrase must match the patterns.
        /// </summary>
        public IEnumerable<SearchMatch> LookupPattern(PatternList regexes)
        {
            AssureLoadedTopics();
            AssureAllLoadedChunks();
            foreach (var sobj in Stems.Values)
            {
                var match = regexes.Matches(sobj.Stem);
                if (match)
                {
                    foreach (var pobj in sobj.Phrases.Values)
                    {
                        match = regexes.Matches(pobj.Phrase);
                        if (match)
                        {
                            foreach (var eobj in pobj.Entries)
                            {
                                // Checked before each yielded match so a long enumeration can be
                                // aborted.
                                ExecContext.ThrowOnAborted();
                                yield return new SearchMatch(this, pobj, eobj);
                            }
                        }
                    }
                }
            }
        }

        public IEnumerable<SearchMatch> LookupStem(string stem)
        {
            AssureLoadedTopics();

            if (!AllChunksLoaded)
            {
                foreach (var key in StemChunks.Keys)
                {
                    // Inclusive range test with string.CompareTo: for a chunk "apple".."banana",
                    // the stem "apricot" falls inside and that chunk is parsed; overlapping ranges
                    // load several chunks.
                    if (key.First.CompareTo(stem) <= 0 && stem.CompareTo(key.Last) <= 0)
                        AssureLoadedChunk(StemChunks[key]);
                }
            }

            SearchDatabaseStem sobj;
            // An unknown stem yields no matches.
            if (!Stems.TryGetValue(stem, out sobj))
                yield break;

            foreach (var pobj in sobj.Phrases.Values)
            {
                foreach (var eobj in pobj.Entries)
                {
                    ExecContext.ThrowOnAborted();
                    yield return new SearchMatch(this, pobj, eobj);
                }
            }
        }

        public IUrl LookupTopic(int tid)
        {
            return Topics[tid];
        }


        #endregion

        protected override void Cache()
        {
        }

        #region Topics

        public IUrlList Topics { get; set; }

        #endregion
    }
}
