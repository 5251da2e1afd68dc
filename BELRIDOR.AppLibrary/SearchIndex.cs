using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using BELRIDOR.AppLibrary.SearchIndexDatabaseModel;
using BELRIDOR.FoundationLibrary;
using DateTime=System.DateTime;
using File=BELRIDOR.AppLibrary.SearchIndexDatabaseModel.File;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Keeps a local SQL database of the files under BaseFolder, with their stems, words and search
	/// entries. A background scan fills it, and a file-system watcher then keeps it current.
	/// </summary>
	public class SearchIndex : DisposableResponderController, ISearchDatabase, IWritableSearchDatabase
	{
		/// <summary>
		/// Part of the database file name, and checked against Admin.DatabaseVersion. Raising it
		/// gives a new file name (..._V9.sdf), and CreateDatabase then replaces any older-version
		/// file with the template.
		/// </summary>
		static private int _smDatabaseVersion = 8;
		static private int	smScanVersion	= 0;

		protected FileSystemWatcher Watcher;

		public IUrl DatabaseUrl
		{
			get;
			internal set;
		}

		/// <summary>
		/// The cancelled worker is not waited for. Its completion handler ignores it because it is
		/// no longer BackgroundWorker, and the null lets the Scan started by Load run.
		/// </summary>
		public void RecreateDatabase()
		{
			// Stop the background thread if it is currently running from either
			// a manual scan to download files or from cancelling an automatic scan to recreate the database.
			if (BackgroundWorker != null) {
				BackgroundWorker.CancelAsync();
				BackgroundWorker = null;
				}

			Status = SearchIndexStatus.Unloaded;
			// The database is closed before its file is deleted and rebuilt from the template.
			Database.Dispose();
			Database = null;

			// Whack the database if it already exists.

			if (DatabaseUrl.DoesFileExist())
				FileSystem.Default.DeleteFile(DatabaseUrl);

			// Recreate it from scratch.

			Load(BaseFolder);
		}

		protected SqlDatabase CreateDatabase()
		{
			IUrl templateUrl = new Url("embedded:BELRIDOR.AppLibrary/PanesHelp/SearchDatabase/DatabaseModel/SearchIndexTemplate.sdf");

			// The file name is the folder's name hash plus the version, e.g. <hash>_V8.sdf in the
			// user application data folder, so each help folder gets its own database.
			string basename = BaseFolder.GetNameHashCode() + "_V" + _smDatabaseVersion;

			IUrl databaseUrl = Url.UserApplicationDataPath.AddFile(basename,"sdf");

			// Save the database url so that it can be deleted at a later time if the database version does not match.
			DatabaseUrl = databaseUrl;

			SqlDatabase UtilityDatabase = null;

			if (!databaseUrl.DoesFileExist()) {
				FileSystem.CopyFile(templateUrl, databaseUrl);
				}

			UtilityDatabase = SqlDatabase.Create(databaseUrl);
			UtilityDatabase.Connect();

			// Validate the contents of the database.

			SearchIndexDatabaseModel.SearchIndexDataContext IndexContext = new SearchIndexDatabaseModel.SearchIndexDataContext(UtilityDatabase.Connection);
			SearchIndexDatabaseModel.Admin Admin = IndexContext.Admins.SingleOrDefault(x => x.ID == 1);

			// Only the record with ID 1 counts. A database at this version or newer is kept as it
			// is.
			if (Admin != null && Admin.DatabaseVersion >= _smDatabaseVersion) {
				return UtilityDatabase;
				}

			if (Admin != null && Admin.DatabaseVersion < _smDatabaseVersion) {
				// The old connection is closed before the template is copied over its file. The
				// context is then rebuilt on the new connection.
				UtilityDatabase.Dispose();
				FileSystem.CopyFile(templateUrl, databaseUrl);
				UtilityDatabase = SqlDatabase.Create(databaseUrl);
				UtilityDatabase.Connect();
				IndexContext = new SearchIndexDatabaseModel.SearchIndexDataContext(UtilityDatabase.Connection);
				}

			// Create admin records if they don't already exist.

			Admin = new SearchIndexDatabaseModel.Admin();

			// This record is added when none was found or when the file was just replaced. The
			// scan date starts out equal to the creation date.
			Admin.CreateDate = DateTime.Now;
			Admin.DatabaseVersion = _smDatabaseVersion;
			Admin.ScanDate = Admin.CreateDate;
			Admin.ScanVersion = SearchIndex.smScanVersion;
			Admin.SearchType = 0;
			IndexContext.Admins.InsertOnSubmit(Admin);

			IndexContext.SubmitChanges();

			return UtilityDatabase;
		}

		// ¥ Database ...........................................................
		// The database where the search data is stored.

		public SqlDatabase Database {
			get;
			set;
			}
		public IUrl BaseFolder {
			get;
			set;
			}
		public BackgroundWorker BackgroundWorker {
			get;
			set;
			}

		public FileSystem FileSystem {
			get;
			set;
			}
		public IUrlList ExcludeFolders {
			get;
			set;
			}
		public int FileCountChangeCount {
			get;
			set;
			}
		public SearchIndexStatus Status {
			get;
			set;
			}

		// ¥ SearchIndex
		// Creates a search index object

		public SearchIndex(UIElement owner) : base(owner)
		{
			// Starts at 1 and is raised each time a file record is added or removed.
			FileCountChangeCount = 1;
			ExcludeFolders = new IUrlList();
		}

		// ¥ Clear
		// Clears the search index.

		protected override void Clear()
		{
			// Raised before teardown, so watcher events that arrive during Clear are ignored.
			DisableFileWatching++;

			base.Clear();

			// Stop the background thread if it is currently running.

			if (BackgroundWorker != null) {
				BackgroundWorker.CancelAsync();
				BackgroundWorker.Dispose();
				BackgroundWorker = null;
				}

			// Scans and watcher handlers take the same lock, so the context is never disposed
			// while one of them is using it.
			lock (DC) {
				DC.Dispose();
				DC = null;
				}
		}

		#region Loading

		// ¥ Load
		// Loads a search index. The index files are rooted at the specified directory.

		public void Load(IUrl url)
		{
			// Set the search index base path and create a database with the
			// same name as the base path. ...

			BaseFolder = url;
			// A new FileSystem is made for each load, and each scan appends ExcludeFolders to its
			// exclusion list.
			FileSystem = new FileSystem();
			FileSystem.ExecContext = ExecContext;

			// The database must be open before the context that uses its connection, and the scan
			// needs the context.
			Database = CreateDatabase();
			DC = new SearchIndexDatabaseModel.SearchIndexDataContext(Database.Connection);

			// Scan the base folder.

			Scan();
		}

		// ¥ Scan
		// Scans a search index.

		public void Scan()
		{
			// Only one scan runs at a time. A call made during a scan is ignored, not queued.
			if (BackgroundWorker != null)
				return;

			BackgroundWorker = new BackgroundWorker();
			BackgroundWorker.WorkerSupportsCancellation = true;
			BackgroundWorker.DoWork += OnBackgroundWork;
			BackgroundWorker.RunWorkerCompleted += OnBackgroundWorkCompleted;
			BackgroundWorker.RunWorkerAsync();
		}
		#endregion
		#region ISearchDatabase Implementation
		// ¥ SearchDatabase
		// Get the ISearchDatabase objects associated with the found search.

		public IEnumerable<ISearchDatabase> SearchDatabases {
			get {
				yield return this;
			}
		}
		public int AddFile(IUrl url)
		{
			// The url must lie under BaseFolder and already have a file record; otherwise GetFile
			// gives null.
			File TopicRecord = GetFile(url);
			return TopicRecord.ID;
		}

		/// <summary>
		/// Adds a word to the search index DB.
		/// </summary>
		/// <param name="word">The full form of the word.</param> 
		/// <param name="stem">The stemmed form of the word.</param>
		/// <param name="entry"></param>
		public void AddEntry(string word, string stem, SearchDatabaseEntry entry)
		{
			// First add in the stem as a word record if it doesn't already exist
			Stem stemRecord = DC.Stems.SingleOrDefault(w => w.StemText == stem);
			// Every call adds one new entry, even for a position that is already stored.
			if (stemRecord == null)
			{
				stemRecord = new Stem();
				stemRecord.StemText = stem;
				DC.Stems.InsertOnSubmit(stemRecord);
				// Submitted at once so the stem gets its generated ID, which the new word record
				// needs.
				SubmitDatabaseChanges();
			}

			// Next add in the word to the DB if it also doesn't already exist
			Word wordRecord = DC.Words.SingleOrDefault(w => w.WordText == word);
			if (wordRecord == null)
			{
				wordRecord = new Word();
				wordRecord.WordText = word;
				// The lower-case copy serves case-insensitive wildcard lookups.
				wordRecord.WordTextLower = word.ToLowerInvariant();
				wordRecord.StemID = stemRecord.ID;
				DC.Words.InsertOnSubmit(wordRecord);
				// Submitted at once for the same reason: the entry stores the word's ID as
				// PhraseID.
				SubmitDatabaseChanges();
			}

			// And in the search entry
			SearchEntry searchEntry = new SearchEntry();
			searchEntry.FileID = entry.TopicId;
			searchEntry.WordIndex = entry.WordIndex;
			searchEntry.Ranking = entry.Ranking;
			searchEntry.PhraseID = wordRecord.ID;
			DC.SearchEntries.InsertOnSubmit(searchEntry);
			SubmitDatabaseChanges();
		}
		#endregion

		#region Event Handling

		DateTime CurrentScanTime
		{
			get;
			set;
		}

		// ¥ DC
		// Gets the store context for the database.

		public SearchIndexDatabaseModel.SearchIndexDataContext DC
		{
			get;
			private set;
		}

		protected void SubmitDatabaseChanges()
		{
			DC.SubmitChanges();
		}

		// ¥ OnBackgroundWork
		// Called in the background thread to process files in the collection.

		private void OnBackgroundWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. Every file seen in this pass is stamped with
			// CurrentScanTime. Records left with another scan date are then checked against the
			// disk, using paths relative to BaseFolder. Cancelling returns at once and leaves
			// Status unchanged; otherwise Status is set on the dispatcher thread.
			BackgroundWorker bw = (BackgroundWorker) sender;

			FileSystem.ExecContext = ExecContext;

			// Exclude the declared folders from indexing.

			FileSystem.ExcludeFolders.AddRange(ExcludeFolders);

			// Set the scan date.

			CurrentScanTime = DateTime.Now;

			// Enumerate the files in the base folder.

			IUrl BaseUrl = BaseFolder;
			IEnumerable<IUrl> UrlList = FileSystem.EnumerateFiles (BaseUrl, "*", FileTreeOperation.Deep);

			foreach (IUrl url in UrlList) {
				// Check to see if the background thread must exit.

				if (bw.CancellationPending) {
					return;
					}

				ScanFile(url);
				}

			// Validate all the file entries in the DB against the file system.

			if (DC != null) {
				// Read into a list first, so records removed in the loop do not disturb the query
				// being read.
				var Files = DC.Files.Where(f => f.ScanDate != CurrentScanTime).ToList();

				foreach (File file in Files) {
					// Check to see if the background thread must exit.

					if (bw.CancellationPending) {
						return;
						}

					// Check to see if the file is really gone and delete it
					// from the database.

					IUrl TestFile = new Url(BaseFolder, file.Path);

					if (!FileSystem.DoesFileExist(TestFile)) {
						RemoveFileFromDatabase(file);
						}
					}
				}

			// Mark the search index as fully loaded.

			Dispatcher.BeginInvoke((Action) delegate {Status = SearchIndexStatus.FullyLoaded;});
		}

		// ¥ OnBackgroundWorkCompleted
		// Called when the background scan completes.

		private void OnBackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A worker replaced by RecreateDatabase or Clear still completes. It must not reset
			// the current worker or start watching.
			if (sender != BackgroundWorker)
				return;

			BackgroundWorker = null;

			if (FilesScanned != null)
				FilesScanned(this, new EventArgs());

			// Watching begins only once a scan has completed.
			StartWatching();
		}

		/// <summary>
		/// Holds the context lock for the whole file, so watcher handlers cannot interleave. A
		/// record whose file has gone is removed, and null is returned. Hash, edit date and scan
		/// date are refreshed on every scan.
		/// </summary>
		protected File ScanFile(IUrl url)
		{
			lock(DC) {

				// See if the file already exists.

				File TopicRecord = GetFile(url);

				// If the file no longer exists, remove it from the database.

				if (TopicRecord != null) {
					if (!url.DoesFileExist()) {
						RemoveFileFromDatabase(TopicRecord);
						return null;
						}
					}

				// Create an entry if it doesn't already exist in the DB.

				else
				{
					TopicRecord = new File();
					TopicRecord.Path = url.ToRelative(BaseFolder).ToFileSystemPath();
					TopicRecord.Name = url.Name;
					TopicRecord.Extension = url.Extension;
					TopicRecord.CreateDate = url.TryGetCreationTime();
					TopicRecord.Extension = url.Extension;
					TopicRecord.FileType = 0;
					TopicRecord.FileHash = "";
					DC.Files.InsertOnSubmit(TopicRecord);

					FileCountChangeCount++;
				}

				SearchIndexDatabaseModel.File ThisFile = TopicRecord;

				// Get the hash and edit date.

				ThisFile.FileHash = HashHelpers.ComputeHashString(url);
				ThisFile.EditDate = url.TryGetLastWriteTime();
				ThisFile.ScanDate = CurrentScanTime;
				ThisFile.ScanVersion = SearchIndex.smScanVersion;

				// Submitted before the contents, so a new record has its generated ID before
				// entries referring to it are added.
				SubmitDatabaseChanges();

				// Scan the content of the file.

				this.ScanFileContents(ThisFile, url);

				this.SubmitDatabaseChanges();

				return TopicRecord;

				}
		}

		/// <summary>
		/// Deletes the record and its entries in one submit. Words and stems stay.
		/// </summary>
		protected void RemoveFileFromDatabase(SearchIndexDatabaseModel.File file)
		{
			FileCountChangeCount++;

			DC.Files.DeleteOnSubmit(file);

			DC.SearchEntries.DeleteAllOnSubmit(DC.SearchEntries.Where(l => l.FileID == file.ID));

			SubmitDatabaseChanges();
		}

		protected void RemoveFileContentsFromDatabase(SearchIndexDatabaseModel.File file)
		{
			// Only queues the deletions; the caller's next submit carries them out.
			DC.SearchEntries.DeleteAllOnSubmit(DC.SearchEntries.Where(l => l.FileID == file.ID));
		}

		public File GetFile(IUrl url)
		{
			// Urls outside BaseFolder have no record.
			if (!BaseFolder.IsPrefixOf(url))
				return null;

			string path = url.ToRelative(BaseFolder).ToFileSystemPath();

			lock (DC) {
				// Paths are compared exactly. More than one record with this path makes
				// SingleOrDefault throw.
				File TopicRecord = DC.Files.SingleOrDefault(f => (f.Path == path));

				return (TopicRecord);
				}

		}

		#endregion

		#region File Scanning/Processing
		// ¥ Indexer
		// The current file parser used to scan the file.

		public FileIndexer Indexer
		{
			get;
			set;
		}

		protected File CurrentFile
		{
			get;
			set;
		}

		protected void ScanFileContents(SearchIndexDatabaseModel.File file, IUrl url)
		{
			// Handle any initialization that may need to occur.
			if (Indexer == null)
			{
				// Created on first use and reused for every file.
				Indexer = new FileIndexer();
				Indexer.SearchDatabase = this;
			}
			// The file's old entries are cleared below, so a rescan replaces them rather than
			// adding to them.
			CurrentFile = file;

			// Remove any items that were already stored in the DB for this file.
			RemoveFileContentsFromDatabase(file);

			// Check the file type. If it's a type that we know how to process then do so.

			try
			{
				// Any exception from the indexer is swallowed. The file keeps its record, with
				// whatever entries were submitted before the failure.
				if (Indexer.CanProcessFile(url))
					Indexer.ProcessFile(url);

				file.Title = Indexer.CurrentTopicTitle;

			} catch (Exception)
			{
			}

			SubmitDatabaseChanges();
		}

		#endregion

		#region File Watching
		// ¥ FileSystemWatcher
		// The file system watching object.

		protected CounterLock DisableFileWatching
		{
			get;
			set;
		}

		public void StartWatching()
		{
			// Stopped first, so only one watcher ever raises events.
			StopWatching();

			Watcher					= new FileSystemWatcher();
			Watcher.Path			= BaseFolder.ToFileSystemPath();
			// Watches names and writes under BaseFolder, subdirectories included.
			Watcher.NotifyFilter	= NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;

			Watcher.IncludeSubdirectories	= true;

			Watcher.Changed += OnFileSystemChanged;
			Watcher.Created += OnFileSystemChanged;
			Watcher.Deleted += OnFileSystemChanged;
			Watcher.Renamed += OnFileSystemChanged;
			Watcher.EnableRaisingEvents = true;
		}

		public void StopWatching()
		{
			if (Watcher == null)
				return;

			Watcher.EnableRaisingEvents = false;
			Watcher.Dispose();

			Watcher = null;
		}

		/// <summary>
		/// Runs on a watcher thread. Events from excluded folders, or events that arrive while
		/// watching is disabled, are dropped.
		/// </summary>
		protected void OnFileSystemChanged(object source, FileSystemEventArgs e)
		{
			// Ignore if file watching is temporarily disabled.

			if (DisableFileWatching.IsLocked)
				return;

			// Ignore declared exclusions.

			var url = new Url(e.FullPath);

			if (FileSystem.ExcludeFolders.FindPrefixerOrEqual(url) != null)
				return;

			// OnFileSystemChanged1 repeats these checks, so they also hold when it is called
			// directly.
			OnFileSystemChanged1(source, e);
		}

		protected void OnFileSystemChanged1(object source, FileSystemEventArgs e)
		{
			if (DisableFileWatching.IsLocked)
				return;

			var url = new Url(e.FullPath);

			if (FileSystem.ExcludeFolders.FindPrefixerOrEqual(url) != null)
				return;

			#region Created
			// A file that was scanned at or after its last write is skipped. ScanDate is the time
			// the scan began.
			if (e.ChangeType == WatcherChangeTypes.Created)
			{
				// Check that it's a valid file.

				if (!url.DoesFileExist())
					return;

				File fileInDb;
				DateTime lastWriteTime;

				lock(DC) {
					// Check to see if the file already exists in the database.

					fileInDb			= GetFile(url);
					lastWriteTime	= url.GetLastWriteTime();

					// Check the timestamps to see if it doesn't need to be processed.

					if (fileInDb != null) {
						if (fileInDb.ScanDate >= lastWriteTime)
							return;
						}

					ScanAndNotify(SearchIndexChangeType.FilesAdded, url);
					}

				return;
			}
			#endregion
			#region Changed
			else if (e.ChangeType == WatcherChangeTypes.Changed)
			{
				// Check that it's a valid file.

				if (!url.DoesFileExist())
					return;

				File fileInDb;
				DateTime lastWriteTime;
				lock(DC) {
					// Check to see if the file already exists in the database.

					fileInDb			= GetFile(url);

					// Only recorded files are rescanned; new files come through Created. A
					// matching hash skips the rescan when only the write time moved.
					if (fileInDb != null) {
						lastWriteTime	= url.GetLastWriteTime();

						// Check the timestamps to see if it doesn't need to be processed.

						if (fileInDb.ScanDate >= lastWriteTime)
							return;

						// Compute the hash code and compare it with the one in the database.

						string hashCode	= HashHelpers.ComputeHashString(url);

						if (fileInDb.FileHash == hashCode)
							return;

						ScanAndNotify(SearchIndexChangeType.FilesChanged, url);
						}
					}

				return;
			}
			#endregion
			#region Deleted
			else if (e.ChangeType == WatcherChangeTypes.Deleted)
			{
				// ScanFile on a missing file removes its record, so the scan handles the deletion
				// too.
				lock(DC) {
					// Check to see if the file still exists in the database.

					var fileInDb = GetFile(url);

					if (fileInDb == null)
						return;

					ScanAndNotify(SearchIndexChangeType.FilesRemoved, url);
					}

				return;
			}
			#endregion
			#region Renamed
			else if (e.ChangeType == WatcherChangeTypes.Renamed)
			{
				// A rename is handled as a removal of the old path plus an addition of the new
				// one, each with its own notification.
				var oldUrl = new Url(((RenamedEventArgs) e).OldFullPath);

				lock(DC) {
					if (GetFile(oldUrl) != null)
						ScanAndNotify(SearchIndexChangeType.FilesRemoved, oldUrl);

					if (url.DoesFileExist())
						ScanAndNotify(SearchIndexChangeType.FilesAdded, url);
					}

				return;
			}
			#endregion
		}

		protected void ScanAndNotify(SearchIndexChangeType what, IUrl srcpath)
		{
			// Failures are swallowed so they never leave the watcher thread. Handlers run inside
			// the context lock.
			try {
				lock(DC) {
				ScanFile (srcpath);
				RaiseSearchIndexChange (what, srcpath);
				}
			} catch (Exception) {
				}
		}
		#endregion


		#region ISearchDatabase Members

		public int LastTopicId
		{
			get
			{
				// Needs at least one file record, because Max over an empty table has no value.
				return DC.Files.Max(f => f.ID);
			}
		}

		public int NGramSize
		{
			get
			{
				return 1;
			}
		}

		public bool PreMerged
		{
			get
			{
				return false;
			}
		}

		public SearchType SearchType
		{
			get
			{
				return SearchType.Stem;
			}
		}
		#endregion

		#region ISearchDatabase Members
		#region ISearchDatabase Members


		public IEnumerable<IUrl> FindInFiles(IFindTextSource findSource)
		{
			// Construct a query.
			SearchQuery query = new SearchQuery(findSource.FindText);

			// Perform the search
			SearchResult sr = query.Search(SearchDatabases);

			// And convert the results (enumerator into search item list)
			foreach (SearchMatch m in sr)
				yield return m.Topic;
		}

		#endregion

		#endregion

		#region ISearchDatabase lookup methods

		#region Wildcard Lookup
		/// <summary>
		/// Only * becomes %, so "run*" gives run%. Other LIKE characters in text, such as _, keep
		/// their LIKE meaning. Without matchCase, both the pattern and WordTextLower are lower
		/// case. The queries run lazily as the result is enumerated.
		/// </summary>
		public IEnumerable<SearchMatch> LookupWildcard(string text, bool matchCase, bool includeFileNames)
		{
			// Convert the wildcard text into a SQL LIKE pattern.
			string sqltest = text.Replace("*", "%");

			if (matchCase)
			{
				var Matches = from se in DC.SearchEntries
							  join w in DC.Words on se.PhraseID equals w.ID
							  where System.Data.Linq.SqlClient.SqlMethods.Like(w.WordText, sqltest)
							  select new { Phrase = w, SearchEntry = se };

				foreach (var item in Matches)
				{
					SearchMatch ThisMatch = new SearchMatch(this, item.SearchEntry.FileID);
					ThisMatch.Ranking = item.SearchEntry.Ranking;
					ThisMatch.WordIndex = item.SearchEntry.WordIndex;
					ThisMatch.Phrase = item.Phrase.WordText;
					yield return ThisMatch;
				}
			}
			else
			{
				// Compare against the lower case form of the words.
				sqltest = sqltest.ToLowerInvariant();

				var Matches = from se in DC.SearchEntries
							  join w in DC.Words on se.PhraseID equals w.ID
							  where System.Data.Linq.SqlClient.SqlMethods.Like(w.WordTextLower, sqltest)
							  select new { Phrase = w, SearchEntry = se };

				foreach (var item in Matches)
				{
					SearchMatch ThisMatch = new SearchMatch(this, item.SearchEntry.FileID);
					ThisMatch.Ranking = item.SearchEntry.Ranking;
					ThisMatch.WordIndex = item.SearchEntry.WordIndex;
					ThisMatch.Phrase = item.Phrase.WordText;
					yield return ThisMatch;
				}
			}

			// Make the file names searchable
			if (includeFileNames)
			{
				var SearchableDocNames = DC.Files.Where(f => System.Data.Linq.SqlClient.SqlMethods.Like(f.Name, sqltest));

				foreach (var doc in SearchableDocNames)
				{
					SearchMatch ThisMatch = new SearchMatch(this, doc.ID);
					// File name matches rank 100 and have WordIndex -1, because they have no word
					// position.
					ThisMatch.Ranking = 100;
					ThisMatch.WordIndex = -1;
					ThisMatch.Phrase = doc.Name;
					yield return ThisMatch;
				}
			}
		}
		#endregion

		// Stem search.

		public IEnumerable<SearchMatch> LookupStem(string stem) {
			// The stem must match exactly. An unknown stem yields nothing.
			var DbStemObj = DC.Stems.SingleOrDefault(s => s.StemText == stem);
			if (DbStemObj == null)
				yield break;

			var foundwords = DC.Words.Where(w => w.StemID == DbStemObj.ID);
			foreach (var word in foundwords) {
				var SearchEntries =
					DC.SearchEntries.Where(
						e => e.PhraseID == word.ID);
				foreach (var SearchEntry in SearchEntries) {
					var ThisMatch = new SearchMatch(this, SearchEntry.FileID);
					ThisMatch.TopicId = SearchEntry.FileID;
					ThisMatch.Ranking = SearchEntry.Ranking;
					ThisMatch.WordIndex = SearchEntry.WordIndex;
					ThisMatch.Phrase = word.WordText;
					yield return ThisMatch;
					}
				}
			}

		// Pattern search: the words whose stem and whole form match one of the patterns.

		public IEnumerable<SearchMatch> LookupPattern(PatternList pattern) {
			// Patterns cannot be translated to SQL, so all stems are read and matched here. A word
			// is returned only if both its stem and its full text match.
			var stemIds = DC.Stems.AsEnumerable().Where(s => pattern.Matches(s.StemText)).Select(s => s.ID).ToList();
			foreach (var stemId in stemIds) {
				var foundwords = DC.Words.Where(w => w.StemID == stemId).AsEnumerable().Where(w => pattern.Matches(w.WordText)).ToList();
				foreach (var word in foundwords) {
					var SearchEntries =
						DC.SearchEntries.Where(
							e => e.PhraseID == word.ID);
					foreach (var SearchEntry in SearchEntries) {
						var ThisMatch = new SearchMatch(this, SearchEntry.FileID);
						ThisMatch.Ranking = SearchEntry.Ranking;
						ThisMatch.WordIndex = SearchEntry.WordIndex;
						ThisMatch.Phrase = word.WordText;
						yield return ThisMatch;
						}
					}
				}
			}

	// ¥ LookupTopic
	// Returns the url of the topic that has a specific Id

	public IUrl LookupTopic(int tid)
	{
			// Throws when no record has this id. The url is BaseFolder plus the stored relative
			// path.
			SearchIndexDatabaseModel.File DbFile;

		// Get the file record for the specified topic.

		DbFile = DC.Files.Single(f => f.ID == tid);

		Url u = new Url(BaseFolder, DbFile.Path);

		return (u);
	}

	#endregion

	public event EventHandler FilesScanned;

		// ¥ SearchIndexChange
		// Called whenever the search index is modified.

		public event SearchIndexEventHandler SearchIndexChange;

		// ¥ RaiseSearchIndexChange

		public void RaiseSearchIndexChange(SearchIndexChangeType change, IUrl url)
		{
			// Handlers run synchronously on the caller's thread. When called from the watcher,
			// that is inside the context lock.
			if (SearchIndexChange == null)
				return;

			SearchIndexEventArgs args = new SearchIndexEventArgs(change, url);

			SearchIndexChange(this, args);
			}

		public void RaiseSearchIndexChange(SearchIndexChangeType change, IUrl old, IUrl url)
		{
			if (SearchIndexChange == null)
				return;

			SearchIndexEventArgs args = new SearchIndexEventArgs(change, old, url);

			SearchIndexChange(this, args);
		}
	}
}
