/*
 * Writes three topic files to a temporary folder and indexes them into an in-memory search
 * database through FileIndexer. Each test then runs SearchQuery against that database and compares
 * the names of the topics it returns. The constructor does the setup for each test, and Dispose
 * removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    /// <summary>
    /// Help search as the Doc Viewer's search pane runs it: topics of a small help system are
    /// indexed by FileIndexer (as the doc set compiler builds a search database), then a SearchQuery
    /// runs over the search database. The help system's own database file class derives from
    /// HelpSystemFile, which does not load under Mono (its HelpSystem is WPF); the database here
    /// keeps the entries in memory as that class does (stem, phrase, entries; a topic id is the
    /// position of the topic).
    /// </summary>
    public class HelpSearchTests : IDisposable
    {
        const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Stems are keyed in a dictionary; each stem holds phrases, and each phrase holds the
        /// entries the indexer reports. The indexer writes through AddFile and AddEntry, and a
        /// query reads through LookupStem, LookupPattern and LookupTopic.
        /// </summary>
        class MemorySearchDatabase : ISearchDatabase, IWritableSearchDatabase
        {
            readonly IUrlList _mTopics = new IUrlList();
            readonly Dictionary<string, SearchDatabaseStem> _mStems = new Dictionary<string, SearchDatabaseStem>();

            public IUrl DatabaseUrl { get { return null; } }
            public SearchType SearchType { get { return SearchType.Stem; } }
            /// <summary>
            /// A topic id is its index in _mTopics, so with three topics this is 2, and -1 before
            /// any file is added.
            /// </summary>
            public int LastTopicId { get { return _mTopics.Count - 1; } }
            public IUrl LookupTopic(int id) { return _mTopics[id]; }

            public int AddFile(IUrl url)
            {
                _mTopics.Add(url);
                return _mTopics.Count - 1;
            }

            public void AddEntry(string phrase, string stem, SearchDatabaseEntry entry)
            {
                SearchDatabaseStem s;
                // A stem or phrase seen for the first time gets a new holder; later entries for it
                // are appended, so a repeated word adds entries instead of replacing them.
                if (!_mStems.TryGetValue(stem, out s)) _mStems[stem] = s = new SearchDatabaseStem { Stem = stem };
                SearchDatabasePhrase p;
                if (!s.Phrases.TryGetValue(phrase, out p)) s.Phrases[phrase] = p = new SearchDatabasePhrase { Phrase = phrase };
                p.Entries.Add(entry);
            }

            public IEnumerable<SearchMatch> LookupStem(string stem)
            {
                SearchDatabaseStem s;
                if (!_mStems.TryGetValue(stem, out s)) yield break;
                foreach (var p in s.Phrases.Values)
                    foreach (var e in p.Entries)
                        yield return new SearchMatch(this, p, e);
            }

            public IEnumerable<SearchMatch> LookupPattern(PatternList pattern)
            {
                // A match needs the pattern to fit both the stem and the phrase stored under it.
                foreach (var s in _mStems.Values.Where(s => pattern.Matches(s.Stem)))
                    foreach (var p in s.Phrases.Values.Where(p => pattern.Matches(p.Phrase)))
                        foreach (var e in p.Entries)
                            yield return new SearchMatch(this, p, e);
            }
        }

        readonly string _mFolder;
        readonly MemorySearchDatabase _mDatabase = new MemorySearchDatabase();

        public HelpSearchTests()
        {
            // A random folder under the temp path keeps each test's files apart; xUnit builds a
            // new instance for every test, so the topics are written and indexed anew each time.
            _mFolder = Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName());
            IUrl content = new Url(_mFolder, true).AddFolder("Content");

            IUrl printing = Topic(content, "Printing", "Printing a topic",
                "Choose Print to print the page you are reading. Printed pages keep their margins.");
            IUrl setup = Topic(content, "PageSetup", "Page setup",
                "The page setup dialog sets the paper size and the margins of each page.");
            IUrl search = Topic(content, "Searching", "Searching",
                "Type a word and press Enter. The setup of the search page is kept.");

            // The indexer writes straight into _mDatabase, which Search later reads.
            var indexer = new FileIndexer { SearchDatabase = _mDatabase };
            foreach (IUrl topic in new[] { printing, setup, search })
                indexer.ProcessFile(topic);
        }

        public void Dispose()
        {
            if (Directory.Exists(_mFolder)) Directory.Delete(_mFolder, true);
        }

        /// <summary>
        /// The title and text are put into the markup as they are, so they must hold no markup
        /// characters and no apostrophes.
        /// </summary>
        static IUrl Topic(IUrl folder, string name, string title, string text)
        {
            IUrl url = folder.AddFile(name, "xaml");
            FileSystem.Default.WriteUrl(
                "<FlowDocument xmlns='" + Xaml + "' Title='" + title + "'><Paragraph>" + text + "</Paragraph></FlowDocument>", url);
            return url;
        }

        SearchResult Search(string phrase)
        {
            var query = new SearchQuery(phrase);
            query.ExecContext = new ExecContext();
            query.Search(new ISearchDatabase[] { _mDatabase });
            return query.Result;
        }

        static string[] Names(SearchResult result)
        {
            // Gives file names without extension in result order, so the array's order is the
            // ranking order.
            return result.Select(m => m.Topic.NameWithoutExtension).ToArray();
        }

        [Fact]
        public void AWordFindsTheTopicsHoldingItsStemBestFirst()
        {
            SearchResult result = Search("printing");

            Assert.Equal(new[] { "Printing" }, Names(result));
            // The single match is expected to carry the top UI ranking of 100, and its Url maps
            // back to the file written in the constructor.
            Assert.Equal(100, result[0].UIRanking);
            Assert.Equal(Path.Combine(_mFolder, "Content", "Printing.xaml"), result[0].Topic.ToFileSystemPath());

            // setup is in both PageSetup and Searching; the names are sorted so the check does not
            // rest on their relative ranking.
            Assert.Equal(new[] { "PageSetup", "Searching" }, Names(Search("setup")).OrderBy(n => n).ToArray());
            // Upper case finds the same stem; PageSetup holds page in its title and twice in its
            // text, and it is expected first.
            Assert.Equal("PageSetup", Names(Search("PAGE"))[0]);
        }

        [Fact]
        public void EveryWordOfTheQueryMustBeInTheTopic()
        {
            // margins is in Printing and PageSetup but paper only in PageSetup, so only PageSetup
            // holds both words; print margins likewise leaves only Printing.
            Assert.Equal(new[] { "PageSetup" }, Names(Search("paper margins")));
            Assert.Equal(new[] { "Printing" }, Names(Search("print margins")));
        }

        [Fact]
        public void AQuotedPhraseNeedsItsWordsSideBySide()
        {
            // "setup" and "page" are both in Searching, but not side by side
            Assert.Equal(new[] { "PageSetup" }, Names(Search("\"page setup\"")));
            Assert.Empty(Search("\"setup page\""));
        }

        [Fact]
        public void PunctuationIsNoPartOfAWord()
        {
            // '*' makes a wildcard word; other marks of a typed question only end the word
            Assert.Equal(new[] { "Searching" }, Names(Search("Enter?")));
            // The comma, brackets and exclamation mark are dropped, which leaves paper and size,
            // both found only in PageSetup.
            Assert.Equal(new[] { "PageSetup" }, Names(Search("paper, (size)!")));
        }

        [Fact]
        public void AWordInNoTopicFindsNothing()
        {
            Assert.Empty(Search("zebra"));
            Assert.Empty(Search("print zebra"));
            Assert.Empty(Search(""));
        }
    }
}
