/*
 * Keeps one project in step across its project file, a per-user local database and the files on
 * disk. Load must run first: it sets ProjectFile, SourceUrl and FileSystem, and, when there is an
 * Owner, it creates or upgrades the database from an embedded template, opens DC, loads the search
 * index and starts a background Scan. The query methods read Files, Links and FileProperties rows
 * while holding a lock on DC, and most of them are lazy iterators. The file operations change the
 * disk, the database rows and the link text in referring files in a set order. They raise
 * DocSetChange through the Dispatcher, and they raise DisableFileWatching for as long as they run.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using BELRIDOR.AppLibrary;
using BELRIDOR.AppLibrary.ProjectModel;
using BELRIDOR.DocSetLibrary.DatabaseModel;
using BELRIDOR.FoundationLibrary;
using File=BELRIDOR.DocSetLibrary.DatabaseModel.File;
using Process=System.Diagnostics.Process;

#endregion

namespace BELRIDOR.DocSetLibrary
{
    public partial class DocSet : DisposableResponderController, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the database file name from the hash of the source name plus the version. If the
        /// hash were X and _smDatabaseVersion were 3, the file would be X_V3.sdf in the user
        /// application data folder. The method copies the template there when the file is missing
        /// and connects. It returns at once if Admin row 1 already records this version or a newer
        /// one. Otherwise it rebuilds the file if needed and inserts a fresh Admin row.
        /// </summary>
        protected SqlDatabase CreateDatabase()
        {
            IUrl embeddeddb = new Url("embedded:BELRIDOR.DocSetLibrary/DatabaseModel/DocSetTemplate.sdf");
            // Because the version is part of the name, a change to _smDatabaseVersion selects a
            // different file, and older files are left untouched.
            string name = SourceUrl.GetNameHashCode() + "_V" + _smDatabaseVersion;
            IUrl external = Url.UserApplicationDataPath.AddFile(name, "sdf");
            // DatabaseUrl is set before any copy or connect, so it names the external file even if
            // a later step throws.
            DatabaseUrl = external;
            SqlDatabase ret = null;

            // The template is copied only when no file exists, so data from earlier scans of the
            // same project is reused.
            if (!external.DoesFileExist())
            {
                FileSystem.CopyFile(embeddeddb, external);
            }
            ret = SqlDatabase.Create(external);
            ret.Connect();

            var dc = new DatabaseModel.DocSetDataContext(ret.Connection);
            // SingleOrDefault gives null when there is no row with ID 1, and it throws if more
            // than one matches. A missing row falls through to the insert below.
            Admin admin = dc.Admins.SingleOrDefault(x => x.ID == 1);
            if (admin != null && admin.DatabaseVersion >= _smDatabaseVersion)
                return ret;


            // Database needs to be updated
            if (admin != null)
            {
                // The open connection is disposed before the template is copied over the same
                // file. A new connection and data context are then made on the replaced file.
                ret.Dispose();
                FileSystem.CopyFile(embeddeddb, external);
                ret = SqlDatabase.Create(external);
                ret.Connect();
                dc = new DatabaseModel.DocSetDataContext(ret.Connection);
            }


            // This point is reached when no Admin row 1 was found or after an outdated file was
            // replaced. The new row records the current database and scan versions, with ScanDate
            // equal to CreateDate.
            admin = new Admin();

            admin.CreateDate = DateTime.Now;
            admin.DatabaseVersion = _smDatabaseVersion;
            admin.ScanDate = admin.CreateDate;
            admin.ScanVersion = smScanVersion;
            dc.Admins.InsertOnSubmit(admin);
            dc.SubmitChanges();
            return ret;
        }


        /// <summary>
        /// Maps prop through GetName to its stored name, then looks up the single matching row for
        /// this file while holding the lock on DC. It returns null when there is no row, otherwise
        /// the stored Value. SingleOrDefault throws if two rows share the same file and name.
        /// </summary>
        public string GetFileProperty(File file, string prop)
        {
            string dbname = GetName(prop);
            FileProperty fp;
            lock (DC)
            {
                fp = DC.FileProperties.SingleOrDefault(f => f.FileID == file.ID && f.Property == dbname);
            }
            if (fp == null)
                return null;
            return fp.Value;
        }

        /// <summary>
        /// Set only by the constructor: it holds the owner when the owner is an Editor, and null
        /// otherwise.
        /// </summary>
        public Editor Editor { get; private set; }

        /// <summary>
        /// Created in Load only when there is an Owner, and disposed and set to null by Clear.
        /// </summary>
        public SearchIndex SearchIndex { get; set; }
        #region CurrentTarget

        public TargetProjectItem CurrentTarget
        {
            get;
            set;
        }

        #endregion
        #region FileCountTrigger

        /// <summary>
        /// The change counters are plain integers. The constructor starts the file, link,
        /// broken-link and variable counters at 1 and leaves the rest at 0. CheckTargetLinks
        /// increments the broken-link counter when a link resolves.
        /// </summary>
        public int FileCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region LinkCountTrigger

        public int LinkCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region BrokenLinkCountTrigger

        public int BrokenLinkCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region VariableCountTrigger

        public int VariableCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region ConditionCountTrigger

        public int ConditionCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region StyleCountTrigger

        public int StyleCountChangeCount
        {
            get;
            set;
        }

        #endregion
        #region TablePatternCountTrigger

        public int TablePatternCountChangeCount
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Returns the folder that holds the project file, or null before Load has set SourceUrl.
        /// </summary>
        public IUrl BaseFolder
        {
            get
            {
                if (SourceUrl == null)
                    return null;
                return SourceUrl.ToFolder();
            }
        }


        /// <summary>
        /// Each of these folders is read from ProjectFile, so they can only be used after Load has
        /// created and loaded it.
        /// </summary>
        public IUrl TemporaryFolder { get { return ProjectFile.TemporaryFolder; } }
        public IUrl ContentFolder { get { return ProjectFile.ContentFolder; } }
        public IUrl SupportFolder { get { return ProjectFile.SupportFolder; } }
        public IUrl OutputFolder { get { return ProjectFile.OutputFolder; } }
        public IUrl OutputPerUserFolder { get { return ProjectFile.OutputPerUserFolder; } }
        public IUrl TemporaryPerUserFolder { get { return ProjectFile.TemporaryPerUserFolder; } }

        /// <summary>
        /// Load assigns this only when it is still null, so the first DocSet loaded stays current
        /// until something else sets it.
        /// </summary>
        public static DocSet Current { get; set; }

        public static IUrl CurrentBaseUrl
        {
            get
            {
                if (Current != null)
                    return Current.BaseFolder;
                return null;
            }
        }

        /// <summary>
        /// Returns the last focused pane's selected folder only when it lies under the current base
        /// folder. With base /docs/, a selection of /docs/topics/ is returned, while /other/ gives
        /// null. It also gives null when there is no current DocSet or nothing is selected.
        /// </summary>
        public static IUrl CurrentSelectedFolderUrl
        {
            get
            {
                if (Current == null)
                    return null;
                if (PaneDock.LastFocusedPane.SelectedFolderUrl == null)
                    return null;
                if (!Current.BaseFolder.IsPrefixOf(PaneDock.LastFocusedPane.SelectedFolderUrl))
                    return null;
                return PaneDock.LastFocusedPane.SelectedFolderUrl;
            }
        }

        /// <summary>
        /// Only four of the seven change counters start at 1.
        /// </summary>
        public DocSet(UIElement owner)
            : base(owner)
        {
            Editor = owner as Editor;
            VariableCountChangeCount = 1;
            BrokenLinkCountChangeCount = 1;
            FileCountChangeCount = 1;
            LinkCountChangeCount = 1;
        }

        /// <summary>
        /// Tears down in this order: search index, background scan, file watching, then DC.
        /// CancelAsync only requests cancellation. DC is disposed inside its own lock, so any
        /// thread holding that lock for a query finishes before the context goes away. base.Clear
        /// runs last.
        /// </summary>
        protected override void Clear()
        {
            DisableFileWatching++;
            if (SearchIndex != null)
            {
                SearchIndex.Dispose();
                SearchIndex = null;
            }
            if (BackgroundWorker != null)
            {
                BackgroundWorker.CancelAsync();
                BackgroundWorker.Dispose();
                BackgroundWorker = null;
            }
            StopWatching();
            if (DC != null)
            {
                lock (DC)
                {
                    DC.Dispose();
                    DC = null;
                }
            }
            base.Clear();
        }

        /// <summary>
        /// The steps depend on each other in this order. ProjectFile must be loaded before the
        /// folder properties work. SourceUrl must be set before CreateDatabase hashes it. Without
        /// an Owner, only the project file and FileSystem are set up, so DC, Database and
        /// SearchIndex stay unset and no scan starts.
        /// </summary>
        public void Load(IUrl url)
        {
            if (Current == null)
                Current = this;
            ProjectFile = new DocSetProjectFile();
            ProjectFile.DocSet = this;
            ProjectFile.Load(url);
            SourceUrl = url;
            FileSystem = new FileSystem(){ExecContext = ExecContext};
            if (Owner != null)
            {
                Database = CreateDatabase();
                DC = new DatabaseModel.DocSetDataContext(Database.Connection);
            }
            if (Owner != null)
            {
                SearchIndex = new SearchIndex(this);
                // The temporary and output folders are excluded from the index before it loads the
                // base folder.
                SearchIndex.ExcludeFolders.Add(TemporaryFolder);
                SearchIndex.ExcludeFolders.Add(OutputFolder);
                SearchIndex.Load(BaseFolder);
            }
            if (Owner != null)
            {
                Scan();
            }
        }

        public event EventHandler FilesScanned
        {
            add { cf += value; }
            remove { cf -= value; }
        }

        /// <summary>
        /// Runs at most one scan at a time. It returns while BackgroundWorker is still set, so
        /// another scan can start only once that field is back to null, as Clear leaves it.
        /// </summary>
        public void Scan()
        {
            if (BackgroundWorker != null)
                return;
            BackgroundWorker = new BackgroundWorker();
            BackgroundWorker.WorkerSupportsCancellation = true;

            // Both handlers are attached before RunWorkerAsync, so the work and its completion are
            // always observed.
            BackgroundWorker.DoWork += OnBackgroundWork;
            BackgroundWorker.RunWorkerCompleted += OnBackgroundWorkCompleted;
            BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Zips the whole base folder except the output and temporary folders. Through
        /// NameMappings, the project file is stored under the name that ToNameKeepingExtension
        /// builds from "_TEMPLATE_", which ExtractZip maps back.
        /// </summary>
        public void WriteZip(IUrl zip)
        {
            var fs = new FileSystem();
            fs.ExcludeFolders.Add(OutputFolder);
            fs.ExcludeFolders.Add(TemporaryFolder);
            IUrl folder = BaseFolder;
            fs.NameMappings[SourceUrl.Name] = SourceUrl.ToNameKeepingExtension("_TEMPLATE_").Name;
            fs.WriteZip(zip, folder);
        }

        /// <summary>
        /// Both project extensions are mapped to file.Name, so whichever kind of template the
        /// archive holds is extracted under the requested project file name.
        /// </summary>
        public static void ExtractZip(IUrl zip, IUrl projfolder, IUrl file)
        {
            var fs = new FileSystem();
            fs.NameMappings["_TEMPLATE_." + FileExtensions.RalrarexBrandedProject.DefaultExtension] = file.Name;
            fs.NameMappings["_TEMPLATE_." + FileExtensions.RalrarexTwisterProject.DefaultExtension] = file.Name;
            fs.ExtractZip(zip, projfolder);
        }

        /// <summary>
        /// Loads each file that EnumeratingFilesWithOutgoingLinks yields for entry and converts its
        /// links to absolute form. Files that cannot be loaded are skipped. Only files where at
        /// least one link changed are returned, and they are not saved here, which leaves
        /// MakeRelativeLinks to convert and save them after a move.
        /// </summary>
        protected List<BaseFile> MakeAbsoluteLinks(object entry)
        {
            var absolutized = new List<BaseFile>();
            foreach (File file in EnumeratingFilesWithOutgoingLinks(entry))
            {
                BaseFile entryfile = GetLoadedFile(GetAbsolutePath(file));
                if (entryfile == null)
                    continue;
                if (entryfile.MakeAbsoluteLinks() > 0)
                    absolutized.Add(entryfile);
            }
            return absolutized;
        }

        /// <summary>
        /// Works out each file's location after a move by swapping the prefix. For example,
        /// /docs/a/t.htm with old prefix /docs/a/ and new prefix /docs/b/ becomes /docs/b/t.htm.
        /// Links are made relative to that location, and the file is saved there and rescanned only
        /// when at least one link changed.
        /// </summary>
        protected void MakeRelativeLinks(IEnumerable<BaseFile> files, IUrl oldPrefix, IUrl newPrefix)
        {
            foreach (BaseFile entryfile in files)
            {
                IUrl url = entryfile.SourceUrl.ToReplacedPrefix(oldPrefix, newPrefix);
                if (entryfile.MakeRelativeLinks(url) > 0)
                {
                    entryfile.Save(url);
                    ScanFile(url, true);
                }
            }
        }

        #region DocSetChange Event

        public event DocSetEventHandler DocSetChange
        {
            add { cg += value; }
            remove { cg -= value; }
        }
        #endregion

        /// <summary>
        /// The event is queued with BeginInvoke, so handlers run later on the Dispatcher thread and
        /// this call returns at once. The handler check runs inside the queued action, so a handler
        /// attached before the action runs still receives the event.
        /// </summary>
        public void RaiseDocSetChange(DocSetChangeType change, IUrl url)
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (cg == null)
                        return;
                    var e = new DocSetEventArgs(change, url);
                    cg(this, e);
                }));
        }

        /// <summary>
        /// Same as the overload above, but it carries both the old and the new URL, as renames
        /// need.
        /// </summary>
        public void RaiseDocSetChange(DocSetChangeType change, IUrl old, IUrl url)
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (cg == null)
                        return;
                    var e = new DocSetEventArgs(change, old, url);
                    cg(this, e);
                }));
        }

        /// <summary>
        /// Retries every in-set link that has no target yet. It resolves the link text against the
        /// source file's absolute path and looks the result up among known files. When a file is
        /// found, the link takes that file's ID and the broken-link counter goes up. All updates
        /// are submitted once at the end, still inside the lock.
        /// </summary>
        protected void CheckTargetLinks()
        {
            lock (DC)
            {
                foreach (var link in DC.Links.Where(l => l.TargetFileID == null && l.LinkIsWithinDocSet))
                {
                    File sourcefile = DC.Files.SingleOrDefault(ff => ff.ID == link.SourceFileID);
                    IUrl url = new Url(link.LinkText).ToResolved(GetAbsolutePath(sourcefile));
                    File target = GetFile(url);
                    if (target != null)
                    {
                        if (link.TargetFileID != target.ID)
                        {
                            link.TargetFileID = target.ID;
                            if (link.LinkIsWithinDocSet)
                                ++BrokenLinkCountChangeCount;
                        }
                    }
                    else
                    {
                        if (link.TargetFileID != null && link.LinkIsWithinDocSet)
                            ++BrokenLinkCountChangeCount;
                    }
                }
                SubmitDatabaseChanges();
            }
        }

        #region Links

        /// <summary>
        /// Wraps a single from/to pair in a one-entry map for the overload below.
        /// </summary>
        protected void RenameLinkSources(IEnumerable<DocSetUIEntry> urls, IUrl @from, IUrl to)
        {
            var map = new Dictionary<IUrl, IUrl>();
            map[from] = to;
            RenameLinkSources(urls, map);
        }

        /// <summary>
        /// Patches links in each loaded file using the old-to-new map. A file is saved and
        /// rescanned only when PatchLinks changed at least one link. Entries whose file cannot be
        /// loaded are skipped.
        /// </summary>
        protected void RenameLinkSources(IEnumerable<DocSetUIEntry> urls, IDictionary<IUrl, IUrl> map)
        {
            foreach (DocSetUIEntry entry in urls)
            {
                BaseFile entryfile = GetLoadedFile(entry.Url);
                if (entryfile == null)
                    continue;
                if (entryfile.PatchLinks(map) > 0)
                {
                    entryfile.Save();
                    ScanFile(entry.Url, true);
                }
            }
        }

        #endregion

        #region Link Enumeration

        /// <summary>
        /// This is an iterator, so the lock on DC is taken at the first MoveNext and held until
        /// enumeration ends or the enumerator is disposed. Callers should finish or dispose it
        /// promptly. Monitor locks are reentrant, so the nested lock in EnumerateLinksFrom does not
        /// block.
        /// </summary>
        public IEnumerable<DocSetUIEntry> EnumerateUILinksFrom(object entry)
        {
            lock (DC)
            {
                foreach (DatabaseModel.Link link in EnumerateLinksFrom(entry))
                {
                    yield return DocSetUIEntry.GetShared(this, link);
                }
            }
        }

        /// <summary>
        /// For every file that EnumerateFilesChildrenOf yields for entry, this yields the links
        /// whose SourceFileID is that file.
        /// </summary>
        protected IEnumerable<DatabaseModel.Link> EnumerateLinksFrom(object entry)
        {
            lock (DC)
            {
                foreach (File file in EnumerateFilesChildrenOf(entry))
                {
                    foreach (DatabaseModel.Link link in DC.Links.Where(l => l.SourceFileID == file.ID))
                    {
                        yield return link;
                    }
                }
            }
        }

        #endregion

        #region Link File Enumeration

        /// <summary>
        /// Distinct removes repeats, since a file linking to several files under entry is otherwise
        /// yielded once per target.
        /// </summary>
        protected IEnumerable<File> EnumerateFilesLinkingTo(object entry)
        {
            return EnumerateFilesLinkingTo1(entry).Distinct();
        }

        /// <summary>
        /// Yields the source file of every link that targets any file under entry, so the same file
        /// can appear more than once.
        /// </summary>
        protected IEnumerable<File> EnumerateFilesLinkingTo1(object entry)
        {
            lock (DC)
            {
                foreach (File file in EnumerateFilesChildrenOf(entry))
                {
                    foreach (File sourcefile in DC.Links.Where(l => l.TargetFileID == file.ID).Select(l => l.SourceFile))
                        yield return sourcefile;
                }
            }
        }

        public IEnumerable<DocSetUIEntry> EnumerateUIFilesLinkingTo(object entry)
        {
            lock (DC)
            {
                foreach (File file in EnumerateFilesLinkingTo(entry))
                {
                    yield return DocSetUIEntry.GetShared(this, file);
                }
            }
        }

        /// <summary>
        /// For each file under entry, this yields every File whose Links contain an in-set link
        /// with that file as SourceFileID. No Distinct is applied here.
        /// </summary>
        protected IEnumerable<File> EnumeratingFilesWithOutgoingLinks(object entry)
        {
            lock (DC)
            {
                foreach (File file in EnumerateFilesChildrenOf(entry))
                {
                    foreach (File sourcefile in DC.Files.Where(f => f.Links.Any(l => l.SourceFileID == file.ID
                                                                                     && l.LinkIsWithinDocSet)))
                        yield return sourcefile;
                }
            }
        }

        /// <summary>
        /// A link counts as broken when it points inside the doc set but has no resolved target
        /// file.
        /// </summary>
        public IEnumerable<DocSetUIEntry> EnumerateBrokenUILinks()
        {
            lock (DC)
            {
                foreach (var link in DC.Links.Where(l => l.TargetFileID == null && l.LinkIsWithinDocSet))
                {
                    yield return DocSetUIEntry.GetShared(this, link);
                }
            }
        }

        /// <summary>
        /// The files are copied to a list first, so the outer query has been read in full before
        /// each file's FileProperties are read. A file is yielded once for each property with this
        /// exact name whose value is the exact string "true".
        /// </summary>
        public IEnumerable<DocSetUIEntry> EnumerateUIFilesUsingCondition(string name)
        {
            lock (DC)
            {
                foreach (var file in DC.Files.Where(f => f.UsesCondition).ToList())
                    foreach (var prop in file.FileProperties)
                    {
                        if (prop.Property != name)
                            continue;
                        if (prop.Value == "true")
                            yield return DocSetUIEntry.GetShared(this, file);
                    }
            }
        }

        #endregion  


        #region Content/Support

        /// <summary>
        /// Lazy and without a lock: each item is wrapped through DocSetUIEntry.GetShared only as
        /// the caller enumerates.
        /// </summary>
        public IEnumerable<DocSetUIEntry> ToUIEntries(IEnumerable<File> coll)
        {
            foreach (object o in coll)
            {
                yield return DocSetUIEntry.GetShared(this, o);
            }
        }

        public IEnumerable<DocSetUIEntry> EnumerateTocUIFiles()
        {
            return ToUIEntries(EnumerateTocFiles());
        }

        /// <summary>
        /// Matches every file whose name fits one of the table-of-contents extension patterns.
        /// </summary>
        public IEnumerable<File> EnumerateTocFiles()
        {
            return EnumerateAllFiles(FileExtensions.RalrarexToc.Extensions.ToPatternList());
        }

        public IEnumerable<DocSetUIEntry> EnumerateStylesheetUIFiles()
        {
            return ToUIEntries(EnumerateStylesheetFiles());
        }

        public IEnumerable<File> EnumerateStylesheetFiles()
        {
            return EnumerateAllFiles(FileExtensions.RalrarexResource.Extensions.ToPatternList());
        }

        public IEnumerable<DocSetUIEntry> EnumerateTopicUIFiles()
        {
            return ToUIEntries(EnumerateTopicFiles());
        }

        public IEnumerable<File> EnumerateTopicFiles()
        {
            return EnumerateAllFiles(FileExtensions.RalrarexTopic.Extensions.ToPatternList());
        }

        public IEnumerable<DocSetUIEntry> EnumerateSnippetUIFiles()
        {
            return ToUIEntries(EnumerateSnippetFiles());
        }

        public IEnumerable<File> EnumerateSnippetFiles()
        {
            return EnumerateAllFiles(FileExtensions.RalrarexSnippet.Extensions.ToPatternList());
        }

        /// <summary>
        /// Returns null when DC is unset, which happens before Load with an Owner or after Clear,
        /// or when no file has the resource default extension. Only the default extension is tried
        /// here, while the TOC lookup below accepts every TOC extension.
        /// </summary>
        public IUrl FindPrimaryResourceFile()
        {
            if (DC == null)
                return null;
            lock (DC)
            {
                File file = FindFirstFileWithExtension(FileExtensions.RalrarexResource.DefaultExtension);
                if (file == null)
                    return null;
                return GetAbsolutePath(file);
            }
        }

        public IUrl FindPrimaryTocFile()
        {
            if (DC == null)
                return null;
            lock (DC)
            {
                File file = FindFirstFileWithExtension(FileExtensions.RalrarexToc.Extensions);
                if (file == null)
                    return null;
                return GetAbsolutePath(file);
            }
        }

        #endregion
        #region File Operations

        /// <summary>
        /// Creates the folder on disk, scans it so it gets a database row, queues FoldersAdded and
        /// returns that row. The increment and the decrement in finally keep DisableFileWatching
        /// balanced even when a step throws. Nested calls such as Remove calling RemoveFile each
        /// add their own one.
        /// </summary>
        public DatabaseModel.Folder CreateSubfolder(DatabaseModel.Folder folder, string name)
        {
            try
            {
                DisableFileWatching++;
                var url = new Url(GetAbsolutePath(folder), name);
                FileSystem.CreateFolder(url);
                ScanFolder(url);
                RaiseDocSetChange(DocSetChangeType.FoldersAdded, url);
                return GetFolder(url);
            }
            finally
            {
                DisableFileWatching--;
            }
        }

        /// <summary>
        /// A path is treated as a folder when it ends in a slash or exists as a folder, and as a
        /// file otherwise. The new path keeps the same parent folder and takes the new name.
        /// </summary>
        public void Rename(IUrl oldpath, string name)
        {
            try
            {
                DisableFileWatching++;
                IUrl newpath = oldpath.ToName(name);
                // since renaming can be slow (because there might be a lot of linkers to update...)
                // we first find the linkers, then do the rename and finally update the linkers
                object dbentry = null;
                if (oldpath.EndsWithSlashLike || oldpath.DoesFolderExist())
                {
                    DatabaseModel.Folder newfolder = GetFolder(oldpath);
                    newfolder.Name = name;
                    dbentry = newfolder;
                }
                else
                {
                    File newfile = GetFile(oldpath);
                    newfile.Name = name;
                    dbentry = newfile;
                }

                // linkers is a lazy sequence. Its query runs when RenameLinkSources enumerates it,
                // after the move and the submit. It matches on file IDs, which the rename leaves
                // unchanged.
                IEnumerable<DocSetUIEntry> linkers = EnumerateUIFilesLinkingTo(dbentry);
                // The disk move comes before SubmitDatabaseChanges, so the row's new Name is
                // stored only after the move has succeeded.
                FileSystem.MoveFile(oldpath, newpath);
                SubmitDatabaseChanges();
                RenameLinkSources(linkers, oldpath, newpath);
                RaiseDocSetChange(DocSetChangeType.FolderRenamed, oldpath, newpath);
            }
            finally
            {
                DisableFileWatching--;
            }
        }

        /// <summary>
        /// One outer increment covers the whole batch, and each single Remove adds its own as well.
        /// </summary>
        public void Remove(IEnumerable<IUrl> urls)
        {
            try
            {
                DisableFileWatching++;
                foreach (var rm in urls)
                {
                    Remove(rm);
                }
            }
            finally
            {
                DisableFileWatching--;
            }
        }

        /// <summary>
        /// Chooses folder or file removal with the same slash-or-existing-folder test that Rename
        /// uses.
        /// </summary>
        public void Remove(IUrl url)
        {
            try
            {
                DisableFileWatching++;
                if (url.EndsWithSlashLike || url.DoesFolderExist())
                {
                    DatabaseModel.Folder folder = GetFolder(url);
                    RemoveFolder(folder);
                }
                else
                {
                    File file = GetFile(url);
                    RemoveFile(file);
                }
            }
            finally
            {
                DisableFileWatching--;
            }
        }


        /// <summary>
        /// The file is deleted from disk first and its row removed afterwards. FilesRemoved then
        /// carries the path computed before the deletion.
        /// </summary>
        public void RemoveFile(File file)
        {
            try
            {
                DisableFileWatching++;
                IUrl path = GetAbsolutePath(file);
                FileSystem.DeleteFile(path, true);
                RemoveFileFromDatabase(file);
                RaiseDocSetChange(DocSetChangeType.FilesRemoved, path);
            }
            finally
            {
                DisableFileWatching--;
            }
        }

        /// <summary>
        /// Deletes the folder from disk, then queues the delete of its whole row subtree, then
        /// commits all of it with a single SubmitDatabaseChanges.
        /// </summary>
        public void RemoveFolder(DatabaseModel.Folder folder)
        {
            try
            {
                DisableFileWatching++;
                IUrl path = GetAbsolutePath(folder);
                FileSystem.DeleteFolder(path);
                RemoveFolder1(folder);
                SubmitDatabaseChanges();
                RaiseDocSetChange(DocSetChangeType.FoldersRemoved, path);
            }
            finally
            {
                DisableFileWatching--;
            }
        }

        /// <summary>
        /// Queues the deletes of this folder's files, recurses into each subfolder, and queues the
        /// folder itself last, so children are always queued before their parent. Nothing is
        /// submitted here and DC is not locked, so the caller must submit.
        /// </summary>
        protected void RemoveFolder1(DatabaseModel.Folder folder)
        {
            DC.Files.DeleteAllOnSubmit(EnumerateFiles(folder));
            foreach (DatabaseModel.Folder subfolder in EnumerateFolders(folder))
            {
                RemoveFolder1(subfolder);
            }
            DC.Folders.DeleteOnSubmit(folder);
        }        


        /// <summary>
        /// Turns the folder into its absolute path wrapped as a one-item URL list and passes it to
        /// the list overload with the same target.
        /// </summary>
        public void Move(DatabaseModel.Folder folder, DatabaseModel.Folder target)
        {
            IUrl path = GetAbsolutePath(folder);
            IUrlList old = path.ToUrlList();
            Move(old, target);
        }

        #endregion
    }
}
