/*
 * Keeps the document set's database in step with the files on disk. A background pass stamps every
 * folder and file record it touches with one scan time, prunes unstamped records whose path is
 * gone, scans contents that are out of date, and posts each stage's status through the Dispatcher.
 * Reads and writes go through DC while holding a lock on DC. Because C# locks are reentrant, scan
 * methods can call each other and RemoveFileFromDatabase while the lock is already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.DocSetLibrary.DatabaseModel;
using System.ComponentModel;
using System.Threading;
using System.Data.Linq;
using BELRIDOR.AppLibrary;
using System.Windows.Threading;

namespace BELRIDOR.DocSetLibrary
{
	public partial class DocSet : DisposableResponderController, INotifyPropertyChanged
	{
		#region ScanVariable

		/// <summary>
		/// For each condition record named oldname, loads its file and renames the condition there.
		/// Only when the compiler reports at least one rename is the file saved and rescanned with
		/// contents, so its records reflect the new name.
		/// </summary>
		public void RenameConditions(string oldname, string newname)
		{
			lock (DC)
			{
				var list = from p in DC.Conditions where p.Name == oldname select p;
				var filehash = new Dictionary<int, int>();
				foreach (var c in list)
				{
					var file = DC.Files.SingleOrDefault(p => p.ID == c.FileID);
					if (file != null)
					{
						var url = GetAbsolutePath(file);
						var loadedFile = GetLoadedFile(url);
						var compiler = new DocumentCompiler(null);
						var count = compiler.RenameConditions(loadedFile, oldname, newname);
						if (count > 0)
						{
							loadedFile.Save();
							ScanFile(url, true);
						}
						filehash[c.FileID] = 1;
					}
				}
			}
		}

		#endregion

		#region ScanProcessor

		/// <summary>
		/// Shared stamp for one background pass. Records whose ScanDate differs from it were not
		/// seen in that pass.
		/// </summary>
		private DateTime CurrentScanTime { get; set; }

		#region DatabaseProperties

		public DocSetDataContext DC { get; private set; }

		protected void SubmitDatabaseChanges()
		{
			DC.SubmitChanges();
		}

		#endregion

		#endregion

		#region DocSetProcessor

		/// <summary>
		/// Runs on the worker thread. Folders are scanned and pruned before files so that ScanFile
		/// can resolve each file's parent folder record. A cancellation returns at once, so no
		/// later status is posted.
		/// </summary>
		private void OnBackgroundWork(object sender, DoWorkEventArgs e)
		{
			var oBW = (BackgroundWorker)sender;

			// Output and temporary folders are excluded so their contents never enter the
			// database.
			FileSystem.ExecContext = ExecContext;
			FileSystem.ExcludeFolders.Add(OutputFolder);
			FileSystem.ExcludeFolders.Add(TemporaryFolder);

			// Captured once, so every record stamped in this pass compares equal to it below.
			CurrentScanTime = DateTime.Now;

			var root = BaseFolder;
			ScanFolder(root);
			var folders = FileSystem.EnumerateFolders(root, "*");
			foreach(var folder in folders)
			{
				if (oBW.CancellationPending)
				{
					return;
				}
				ScanFolder(folder);
			}
			lock (DC)
			{
				// Deletes a stale folder record only when its path is also missing on disk. A
				// stale record whose folder still exists is kept.
				foreach (var folder in from f in DC.Folders where f.ScanDate != CurrentScanTime select f)
				{
					if (oBW.CancellationPending)
					{
						return;
					}
					var url = GetPath(folder);
					if (!FileSystem.DoesFolderExist(new Url(root, url)))
					{
						DC.Folders.DeleteOnSubmit(folder);
					}
				}
				SubmitDatabaseChanges();
			}
			// Status is a UI-bound property, so it is set on the dispatcher thread rather than on
			// the worker.
			Dispatcher.BeginInvoke((Action)(() => Status = DocSetStatus.FoldersLoaded));

			var files = FileSystem.EnumerateFiles(root, "*");
			foreach (var file in files)
			{
				if (oBW.CancellationPending)
				{
					return;
				}
				ScanFile(file, false);
			}
			lock (DC)
			{
				foreach (var file in from f in DC.Files where f.ScanDate != CurrentScanTime select f)
				{
					if (oBW.CancellationPending)
					{
						return;
					}
					var url = GetPath(file);
					if (!FileSystem.DoesFileExist(new Url(root, url)))
					{
						RemoveFileFromDatabase(file);
					}
				}
				SubmitDatabaseChanges();
			}
			Dispatcher.BeginInvoke((Action)(() => Status = DocSetStatus.FilesLoaded));

			// Runs whatever the cancellation state. Only the final FullyLoaded status depends on
			// it.
			ScanFileContents();
			Dispatcher.BeginInvoke((Action)(() => Status = DocSetStatus.FilesContentLoaded));

			if (oBW.CancellationPending)
			{
				return;
			}

			Dispatcher.BeginInvoke((Action)(() => Status = DocSetStatus.FullyLoaded));
		}

		private void ScanFileContents()
		{
			lock (DC)
			{
				// Selects files whose contents were never scanned or were scanned before their
				// last edit.
				var q = from f in DC.Files
						where f.ScanContentDate == null || f.ScanContentDate < f.EditDate
						select f;
				foreach (var file in q)
				{
					ScanFileContents(file);
				}
			}
		}

		/// <summary>
		/// Ignores completion from a worker that is no longer current. Otherwise it clears the
		/// reference, calls cf if assigned, then starts watching.
		/// </summary>
		private void OnBackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (sender != BackgroundWorker)
			{
				return;
			}
			BackgroundWorker = null;
			if (cf != null)
			{
				cf(this, new EventArgs());
			}
			StartWatching();
		}

		#endregion

		#region File

		protected File ScanFile(IUrl url, bool scanContents)
		{
			return ScanFile(url, null, scanContents);
		}

		/// <summary>
		/// Creates the file record if missing and refreshes its hash, edit date, read-only flag and
		/// scan stamps. Returns null and removes the record if the file is gone. When no parent
		/// folder record is found, FolderID is 0.
		/// </summary>
		protected File ScanFile(IUrl url, Folder folder, bool scanContents)
		{
			lock (DC)
			{
				var file = GetFile(url);
				if (file != null && !url.DoesFileExist())
				{
					RemoveFileFromDatabase(file);
					return null;
				}
				if (file == null)
				{
					if (folder == null)
					{
						folder = GetFolder(url.ToFolder());
					}
					file = new File();
					file.Name = url.Name;
					file.Extension = url.Extension;
					file.CreateDate = url.TryGetCreationTime();
					file.Extension = url.Extension;
					file.FileType = FileType.Normal;
					file.FileHash = "";
					if (folder != null)
					{
						file.FolderID = folder.ID;
					}
					else
					{
						file.FolderID = 0;
					}
					// Counts only insertions. Updates of existing records leave the counter alone.
					FileCountChangeCount++;
					DC.Files.InsertOnSubmit(file);
				}
				file.FileHash = HashHelpers.ComputeHashString(url);
				file.EditDate = url.TryGetLastWriteTime();
				file.ReadOnly = FileSystem.IsReadOnly(url);
				file.ScanDate = CurrentScanTime;
				file.ScanVersion = smScanVersion;
				SubmitDatabaseChanges();
				// Link targets are rechecked after a content scan, since its links may have
				// changed.
				if (scanContents)
				{
					ScanFileContents(file);
					CheckTargetLinks();
				}
				return file;
			}
		}

		#endregion

		#region Folder

		protected Folder ScanFolder(IUrl url)
		{
			return ScanFolder(url, null);
		}

		/// <summary>
		/// Folder counterpart of ScanFile. It deletes the record when the folder is gone, otherwise
		/// creates it under the given or looked-up parent (ParentID 0 if none), then restamps and
		/// submits.
		/// </summary>
		protected Folder ScanFolder(IUrl url, Folder parentFolder)
		{
			lock (DC)
			{
				var folder = GetFolder(url);
				if (folder != null && !url.DoesFolderExist())
				{
					DC.Folders.DeleteOnSubmit(folder);
					SubmitDatabaseChanges();
					return null;
				}
				if (folder == null)
				{
					if (parentFolder == null)
					{
						parentFolder = GetFolder(url.ToFolder());
					}
					folder = new Folder();
					folder.Name = url.Name;
					folder.Extension = url.Extension;
					folder.CreateDate = url.TryGetCreationTime();
					folder.FolderType = FolderType.Normal;
					if (parentFolder != null)
					{
						folder.ParentID = parentFolder.ID;
					}
					else
					{
						folder.ParentID = 0;
					}

					DC.Folders.InsertOnSubmit(folder);
				}
				folder.EditDate = url.TryGetLastWriteTime();
				folder.ScanDate = CurrentScanTime;
				folder.ScanVersion = smScanVersion;
				SubmitDatabaseChanges();
				return folder;
			}
		}

		/// <summary>
		/// Resolves a folder record by walking from the root, matching each relative segment by
		/// Name under the previous folder's ID. Example: for BaseFolder/a/b, it finds "a" under the
		/// root, then "b" under "a". An empty url gives the root. A strict ancestor of BaseFolder,
		/// or any missing segment, gives null.
		/// </summary>
		public Folder GetFolder(IUrl url)
		{
			if (url.IsEmpty)
			{
				return GetRootFolder();
			}
			if (!BaseFolder.Equals(url) && url.IsPrefixOf(BaseFolder))
			{
				return null;
			}
			var relurl             = url.ToRelative(BaseFolder);
			var names              = relurl.ToSegments();
			Folder folder          = null;
			Folder loop            = GetRootFolder();
			lock (DC)
			{
				foreach (var name in names)
				{
					folder = DC.Folders.SingleOrDefault(f => f.ParentID == loop.ID && f.Name == name);
					if (folder == null)
					{
						return null;
					}
					loop = folder;
				}

				return loop;
			}
		}

		/// <summary>
		/// A path that exists as a folder on disk resolves to a folder entry; anything else is
		/// looked up as a file.
		/// </summary>
		public DocSetUIEntry GetUIEntry(IUrl path)
		{
			if (path.DoesFolderExist())
			{
				return DocSetUIEntry.GetShared(this, GetFolder(path));
			}
			return DocSetUIEntry.GetShared(this, GetFile(path));
		}

		#endregion

		#region Remove

		/// <summary>
		/// Callers hold the DC lock. Every link targeting the file is detached, and the broken-link
		/// counter rises once per link, before everything is submitted.
		/// </summary>
		protected void RemoveFileFromDatabase(File file)
		{
			FileCountChangeCount++;
			DC.Files.DeleteOnSubmit(file);
			RemoveFileContentsData(file);
			foreach (var link in from ll in DC.Links where ll.TargetFileID != null && ll.TargetFileID.Value == file.ID select ll)
			{
				link.TargetFileID = null;
				BrokenLinkCountChangeCount++;
			}
			SubmitDatabaseChanges();
		}

		#endregion

		#region File
		/// <summary>
		/// Returns null for non-file schemes, for paths outside BaseFolder, or when the containing
		/// folder has no record. Otherwise it matches by folder ID and name.
		/// </summary>
		public File GetFile(IUrl url)
		{
			if (url.Scheme != "file")
			{
				return null;
			}
			var baseUrl = BaseFolder;
			if (!baseUrl.IsPrefixOf(url))
			{
				return null;
			}
			var names = url.ToSegments();
			var folder = GetFolder(url.ToFolder());
			if (folder == null)
			{
				return null;
			}
			lock (DC)
			{
				var file = DC.Files.SingleOrDefault(f => f.FolderID == folder.ID && f.Name == url.Name);
				return file;
			}
		}

		#endregion

		#region Entry

		/// <summary>
		/// Checks for a file first, then a folder. It throws if the path exists as neither.
		/// </summary>
		public object GetEntry(IUrl path)
		{
			var isfile = path.DoesFileExist();
			if (isfile)
			{
				return GetFile(path);
			}
			if (path.DoesFolderExist())
			{
				return GetFolder(path);
			}
			throw new Exception();
		}

		#endregion

		#region File/Folder relation

		/// <summary>
		/// Checks if a file is located within a specific folder or one of its subfolders.
		/// </summary>
		public bool IsFileWithinFolder(File file, Folder folder)
		{
			// Walks up the chain of ParentID lookups until no record matches, comparing each
			// folder with == against the target.
			var loop = GetFolder(file);
			while (loop != null)
			{
				if (folder == loop)
				{
					return true;
				}
				loop = GetParentFolder(loop);
			}
			return false;
		}

		public Folder GetFolder(File file)
		{
			lock (DC)
			{
				var ret = DC.Folders.SingleOrDefault(f => f.ID == file.FolderID);
				return ret;
			}
		}

		public Folder GetParentFolder(Folder folder)
		{
			lock (DC)
			{
				var ret = DC.Folders.SingleOrDefault(f => f.ID == folder.ParentID);
				return ret;
			}
		}

		#endregion

		#region Variable

		/// <summary>
		/// Same flow as RenameConditions, applied to variable records.
		/// </summary>
		public void RenameVariables(string oldname, string newname)
		{
			lock (DC)
			{
				var list = from p in DC.Variables where p.Name == oldname select p;
				var filehash = new Dictionary<int, int>();
				foreach (var c in list)
				{
					var file = DC.Files.SingleOrDefault(p => p.ID == c.FileID);
					if (file != null)
					{
						var url = GetAbsolutePath(file);
						var loadedFile = GetLoadedFile(url);
						var compiler = new DocumentCompiler(null);
						var count = compiler.RenameVariables(loadedFile, oldname, newname);
						if (count > 0)
						{
							loadedFile.Save();
							ScanFile(url, true);
						}
						filehash[c.FileID] = 1;
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator: it skips users with no source hash or whose hash matches no file record,
		/// and yields the UI entry for the rest.
		/// </summary>
		public IEnumerable<DocSetUIEntry> EnumerateUsersOfTablePattern(string name)
		{
			foreach (var t in GetTablePatternUsers(name))
			{
				if (t.SourceFileHash == null)
				{
					continue;
				}

				var s = DC.Files.SingleOrDefault(f => f.FileHash == t.SourceFileHash);
				if (s == null)
				{
					continue;
				}

				File file;
				yield return GetUIEntry(s, out file);
			}
		}

		#endregion

		#region Recreate Database

		public IUrl DatabaseUrl { get; internal set; }

		/// <summary>
		/// Cancels any running scan and waits for it to finish. Then it disposes the database,
		/// deletes its file if present, and reloads from SourceUrl, which builds a fresh database.
		/// </summary>
		public void RecreateDatabase()
		{
			if (BackgroundWorker != null)
			{
				var worker = BackgroundWorker;
				worker.CancelAsync();
				while (worker.IsBusy)
				{
					// Runs an empty background-priority action each loop so that dispatcher work
					// already queued, such as the worker's status updates, can run while waiting.
					Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
				}
			}
			Status = DocSetStatus.Unloaded;
			Database.Dispose();
			Database = null;
			if (DatabaseUrl.DoesFileExist())
			{
				FileSystem.Default.DeleteFile(DatabaseUrl);
			}
			Load(SourceUrl);
		}
		#endregion
	}
}
