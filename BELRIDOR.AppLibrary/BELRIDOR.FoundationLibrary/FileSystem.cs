/*
 * Routes file work given as IUrl values to the right store. OpenFile and DoesFileExist check in
 * turn for an entry inside a zip archive, an isolated-storage url, an embedded resource and, last,
 * a plain file path; the writing methods also take isolated-storage urls, while the folder,
 * attribute and time methods work on local paths. Zip archives are shared through _mZipFiles with
 * a counter: every AcquireZipFile must be matched by one CloseZipFile, and the archive closes when
 * the count falls to zero. TryReadDocument, TryCreateFolder and the TryDelete methods record any
 * exception in ExecContext.LastException instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// File operations on the URLs that Url knows: local files and folders, files
    /// within zip archives (infilezip:, inembeddedzip:) and isolated storage.
    /// Zip archives opened through here are shared and counted (see ZipFile.IsGlobal).
    /// </summary>
    public class FileSystem : Controller
    {
        /// <summary>
        /// The shared instance, created on first use by Default.
        /// </summary>
        static FileSystem _smDefault;
        /// <summary>
        /// Archives opened through AcquireZipFile, keyed by the archive url; each stays here while
        /// its OpenCounter is above zero.
        /// </summary>
        readonly Dictionary<IUrl, ZipFile> _mZipFiles = new Dictionary<IUrl, ZipFile>();
        /// <summary>
        /// Folders the Enumerate methods skip; callers fill the list through ExcludeFolders.
        /// </summary>
        readonly IUrlList _mExcludeFolders = new IUrlList();

        public static FileSystem Default
        {
            get
            {
                if (_smDefault == null)
                    _smDefault = new FileSystem();
                return _smDefault;
            }
        }

        /// <summary>Serves embedded: urls (the program's own resources); the application sets it at its start.</summary>
        public static IResourceManager ResourceManager { get; set; }

        static bool IsResource(IUrl url)
        {
            // An embedded url counts as a resource only while ResourceManager is set; otherwise
            // OpenFile and DoesFileExist treat it as a plain file path.
            return url.Scheme == Url.EmbeddedScheme && ResourceManager != null;
        }

        /// <summary>Folders (and what is below them) that the Enumerate methods pass over.</summary>
        public IUrlList ExcludeFolders
        {
            get { return _mExcludeFolders; }
        }

        #region Streams

        public static MemoryStream CopyStream(Stream src)
        {
            var ms = new MemoryStream();
            CopyToStream(src, ms);
            // Rewinds the copy so the caller reads it from the start; src itself is copied from
            // its own current position.
            ms.Position = 0;
            return ms;
        }

        public static void CopyToStream(Stream src, Stream target)
        {
            src.CopyTo(target);
        }

        public Stream OpenFile(IUrl url)
        {
            // The checks run in the order zip, isolated storage, embedded resource, file, so a url
            // inside a zip is never opened as a plain path.
            if (url.IsWithinZipFile)
            {
                IUrl zipUrl;
                // ExtractZipFile splits the url into the entry path within the archive, which it
                // returns, and the archive url, given through out.
                IUrl inner = url.ExtractZipFile(out zipUrl);
                var zip = AcquireZipFile(zipUrl);
                // The finally releases this call's count on the archive before the stream is
                // returned, so the archive closes here unless another caller still holds it.
                try { return zip.MapFile(inner); }
                finally { CloseZipFile(zipUrl); }
            }
            if (url.HasIsolatedScheme())
                return url.GetIsolatedStream();
            if (IsResource(url))
                return ResourceManager.GetResourceStream(url);
            // FileShare.Read lets other readers open the file at the same time but blocks writers
            // while the stream is open.
            return new FileStream(url.ToFileSystemPath(), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public string ReadString(IUrl url)
        {
            // StreamReader honours a byte-order mark and otherwise reads UTF-8.
            using (var reader = new StreamReader(OpenFile(url)))
                return reader.ReadToEnd();
        }

        public byte[] ReadBytes(IUrl url)
        {
            // The content is copied into memory and the source stream disposed before returning,
            // so no file handle stays open.
            using (var strm = OpenFile(url))
                return CopyStream(strm).ToArray();
        }

        public MemoryStream MapFile(IUrl url)
        {
            // Like ReadBytes but returns the MemoryStream itself, rewound to position 0 by
            // CopyStream.
            using (var strm = OpenFile(url))
                return CopyStream(strm);
        }

        /// <summary>The document at url, or null when it is missing or no XML.</summary>
        public System.Xml.Linq.XDocument TryReadDocument(IUrl url)
        {
            try
            {
                // A null url or a missing file gives null without reading; a read or XML parse
                // failure is recorded in ExecContext.LastException and also gives null.
                return url != null && DoesFileExist(url) ? ReadDocument(url) : null;
            }
            catch (Exception ex)
            {
                ExecContext.LastException = ex;
                return null;
            }
        }

        public System.Xml.Linq.XDocument ReadDocument(IUrl url)
        {
            using (var strm = OpenFile(url))
                return System.Xml.Linq.XDocument.Load(strm);
        }

        public Stream OpenFileForWriting(IUrl url)
        {
            if (url.HasIsolatedScheme())
                return url.CreateIsolatedStream();
            // The folder is created first so that writing into a new folder path does not fail;
            // FileMode.Create then truncates any existing file.
            CreateFolder(url.ToFolder());
            return new FileStream(url.ToFileSystemPath(), FileMode.Create, FileAccess.Write);
        }

        public void WriteUrl(Stream src, IUrl url)
        {
            // Seekable sources are rewound so the whole stream is written even after earlier
            // reads; a non-seekable one is written from where it stands.
            if (src.CanSeek)
                src.Position = 0;
            using (var target = OpenFileForWriting(url))
                CopyToStream(src, target);
        }

        public void WriteUrl(string text, IUrl url)
        {
            // A null text writes an empty file; UTF8.GetBytes adds no byte-order mark.
            using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text ?? "")))
                WriteUrl(ms, url);
        }

        public void WriteUrl(System.Xml.Linq.XDocument doc, IUrl url, System.Xml.Linq.SaveOptions options = System.Xml.Linq.SaveOptions.None)
        {
            // Unlike the stream overload, the document is saved directly into the target stream.
            using (var target = OpenFileForWriting(url))
                doc.Save(target, options);
        }

        #endregion

        #region Zip archives

        /// <summary>Opens (or shares the open) zip archive at url, or the one that holds url; each call is matched by CloseZipFile.</summary>
        public ZipFile AcquireZipFile(IUrl url)
        {
            ZipFile zip;
            // A url pointing inside an archive is reduced to the archive url, so the archive
            // itself is what gets shared and counted.
            if (url.IsWithinZipFile)
                url.ExtractZipFile(out url);
            // Example: the first acquire of a url loads the archive and the counter goes to 1; a
            // second acquire of the same url reuses it and the counter goes to 2.
            if (!_mZipFiles.TryGetValue(url, out zip))
            {
                // IsGlobal marks the archive as shared through this cache; CloseZipFile clears it
                // again before closing.
                zip = new ZipFile { IsGlobal = true };
                zip.Load(url, FileAccess.Read, FileShare.Read);
                _mZipFiles[url] = zip;
            }
            zip.OpenCounter++;
            return zip;
        }

        public ZipFile OpenZipFileReadOnly(IUrl url)
        {
            return AcquireZipFile(url);
        }

        /// <summary>Opens the zip archive at url for the caller alone (not shared); the caller closes it.</summary>
        public ZipFile OpenZipFile(IUrl url, FileAccess access, FileShare share)
        {
            // A fresh ZipFile kept outside _mZipFiles and without IsGlobal, so CloseZipFile
            // ignores it and the caller must close it.
            var zip = new ZipFile();
            zip.Load(url, access, share);
            return zip;
        }

        public void CloseZipFile(IUrl url)
        {
            ZipFile zip;
            // A null url, or one that was never acquired or is already fully closed, is ignored.
            if (url == null || !_mZipFiles.TryGetValue(url, out zip))
                return;
            zip.OpenCounter--;
            // Continuing the example, the first close leaves the counter at 1 and the archive
            // open; the second drops it to 0, removes it from the cache and closes it.
            if (zip.OpenCounter > 0)
                return;
            _mZipFiles.Remove(url);
            zip.IsGlobal = false;
            zip.Close();
        }

        /// <summary>Writes a zip archive at url holding the given files by their names.</summary>
        public void WriteZip(IUrl url, IEnumerable<IUrl> files)
        {
            using (var zip = new Ionic.Zip.ZipFile())
            {
                // Each file is read whole into memory and stored as an entry named by its Name
                // alone, without its folder.
                foreach (var file in files)
                    zip.AddEntry(file.Name, ReadBytes(file));
                using (var target = OpenFileForWriting(url))
                    zip.Save(target);
            }
        }

        #endregion

        #region Files and folders

        public IUrl MakeAbsoluteLocalPath(IUrl url)
        {
            // Null and absolute urls come back unchanged; a relative one is resolved by
            // Path.GetFullPath against the process's current directory.
            if (url == null || !url.IsRelative)
                return url;
            return new Url(Path.GetFullPath(url.ToFileSystemPath()));
        }

        public bool DoesFileExist(IUrl url)
        {
            if (url.IsWithinZipFile)
            {
                IUrl zipUrl;
                IUrl inner = url.ExtractZipFile(out zipUrl);
                // An entry path that cannot be extracted, or a missing archive, gives false before
                // any archive is opened.
                if (inner == null || !DoesFileExist(zipUrl))
                    return false;
                // The archive is acquired only for this check and released again in the finally.
                try { return AcquireZipFile(zipUrl).DoesFileExist(inner); }
                finally { CloseZipFile(zipUrl); }
            }
            if (url.HasIsolatedScheme())
                return url.DoesIsolatedStreamExist();
            if (IsResource(url))
                return ResourceManager.DoesResourceStreamExist(url);
            return File.Exists(url.ToFileSystemPath());
        }

        public bool DoesFolderExist(IUrl url)
        {
            // Folders are looked for only on the local file system; zip and isolated urls always
            // give false.
            if (url.IsWithinZipFile || url.HasIsolatedScheme())
                return false;
            return Directory.Exists(url.ToFileSystemPath());
        }

        public void CreateFolder(IUrl url)
        {
            var path = url.ToFileSystemPath();
            // A path for which IsNull holds is skipped; CreateDirectory makes all missing parent
            // folders and does nothing when the folder exists.
            if (!path.IsNull())
                Directory.CreateDirectory(path);
        }

        public bool TryCreateFolder(IUrl url)
        {
            try
            {
                CreateFolder(url);
                return true;
            }
            catch (Exception ex)
            {
                // The failure is kept in ExecContext.LastException for the caller to inspect.
                ExecContext.LastException = ex;
                return false;
            }
        }

        public void DeleteFolder(IUrl url)
        {
            var path = url.ToFileSystemPath();
            // A missing folder is no error.
            if (!Directory.Exists(path))
                return;
            // The attributes of every file below are reset to Normal first, so read-only files do
            // not make Directory.Delete throw.
            foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(path, true);
        }

        /// <summary>Deletes the folder with all it holds; force: read-only files too (otherwise they throw).</summary>
        public void DeleteFolder(IUrl url, bool force)
        {
            var path = url.ToFileSystemPath();
            // With force the attribute-clearing DeleteFolder runs; without it a read-only file
            // makes Directory.Delete throw.
            if (force)
                DeleteFolder(url);
            else if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>Deletes the files and folders within the folder and keeps the folder; force: read-only files too.</summary>
        public void EmptyFolder(IUrl url, bool force)
        {
            var path = url.ToFileSystemPath();
            if (!Directory.Exists(path))
                return;
            // Only the folder's direct files and subfolders are handled here; each subfolder is
            // removed with everything it holds.
            foreach (var file in Directory.GetFiles(path))
                DeleteFile(new Url(file), force);
            foreach (var dir in Directory.GetDirectories(path))
                DeleteFolder(new Url(dir, true), force);
        }

        public bool TryDeleteFolder(IUrl url)
        {
            try
            {
                DeleteFolder(url);
                return true;
            }
            catch (Exception ex)
            {
                ExecContext.LastException = ex;
                return false;
            }
        }

        static PatternList ToPatternList(string patterns)
        {
            // A patterns value for which IsNull holds gives null, which the enumerators read as
            // matching every file; otherwise the wildcards or extensions become file-name regexes.
            return patterns.IsNull() ? null : ExtensionList.ToPatternList(patterns).GetFileNameRegexListFromWildcardList(true);
        }

        bool IsExcluded(IUrl url)
        {
            // A url is excluded when FindPrefixerOrEqual finds an excluded folder equal to it or
            // above it.
            return ExcludeFolders.FindPrefixerOrEqual(url) != null;
        }

        /// <summary>The files of folder whose names match patterns ("*.txt;a_*.ico", or extensions "txt;xml"; null: all).</summary>
        public IEnumerable<IUrl> EnumerateFiles(IUrl folder, string patterns)
        {
            return EnumerateFiles(folder, patterns, FileTreeOperation.Shallow);
        }

        public IEnumerable<IUrl> EnumerateFiles(IUrl folder, string patterns, FileTreeOperation op)
        {
            // Because of yield, nothing here runs until the result is enumerated, and the folder
            // is read again on each enumeration.
            var regs = ToPatternList(patterns);
            var path = folder.ToFileSystemPath();
            // A missing or excluded folder yields no files.
            if (!Directory.Exists(path) || IsExcluded(folder))
                yield break;
            foreach (var file in Directory.GetFiles(path))
            {
                // Patterns are matched against the file name only, not the folder part.
                if (regs == null || regs.Matches(Path.GetFileName(file)))
                    yield return new Url(file);
            }
            if (op != FileTreeOperation.Deep)
                yield break;
            // For Deep the recursion goes through the shallow subfolder list, which already skips
            // excluded folders, and applies the same patterns at every level; example: a\x.txt and
            // a\b\y.txt both match "*.txt".
            foreach (var sub in EnumerateFolders(folder, null, FileTreeOperation.Shallow))
                foreach (var file in EnumerateFiles(sub, patterns, op))
                    yield return file;
        }

        public IEnumerable<IUrl> EnumerateAllFiles(IUrl folder)
        {
            return EnumerateFiles(folder, null, FileTreeOperation.Deep);
        }

        public IEnumerable<IUrl> EnumerateFolders(IUrl folder, string patterns, FileTreeOperation op)
        {
            // Here the patterns only filter which folders are yielded.
            var regs = patterns.IsNull() ? null : patterns.GetFileNameRegexListFromWildcardList(true);
            var path = folder.ToFileSystemPath();
            if (!Directory.Exists(path))
                yield break;
            foreach (var dir in Directory.GetDirectories(path))
            {
                IUrl sub = new Url(dir, true);
                // An excluded folder is neither yielded nor descended into.
                if (IsExcluded(sub))
                    continue;
                // A folder whose name does not match is still descended into under Deep, so
                // matching folders below it are found.
                if (regs == null || regs.Matches(Path.GetFileName(dir)))
                    yield return sub;
                if (op == FileTreeOperation.Deep)
                    foreach (var deeper in EnumerateFolders(sub, patterns, op))
                        yield return deeper;
            }
        }

        public void MoveFile(IUrl src, IUrl target)
        {
            CreateFolder(target.ToFolder());
            // File.Move throws when the target file already exists.
            File.Move(src.ToFileSystemPath(), target.ToFileSystemPath());
        }

        /// <summary>Moves the file or folder to the recycle bin.</summary>
        public void Recycle(IUrl url)
        {
            var path = url.ToFileSystemPath();
            // Folders and files go through different VisualBasic calls; OnlyErrorDialogs shows a
            // system dialog only when something fails.
            if (Directory.Exists(path))
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            else
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
        }

        /// <summary>Opens target with the program app (an .exe), or with the program the system gives it when app is null.</summary>
        public void SendFile(IUrl app, IUrl target)
        {
            // Non-local urls are passed as text to Process.Start, which hands them to the program
            // the system links with them; for an explicit app the quotes keep a path with spaces
            // as one argument.
            var file = target.IsLocalFile ? target.ToFileSystemPath() : target.ToString();
            if (app == null)
                System.Diagnostics.Process.Start(file);
            else
                System.Diagnostics.Process.Start(app.ToFileSystemPath(), "\"" + file + "\"");
        }

        public void SetReadOnly(IUrl url, bool value)
        {
            SetAttribute(url, FileAttributes.ReadOnly, value);
        }

        public void SetHidden(IUrl url, bool value)
        {
            SetAttribute(url, FileAttributes.Hidden, value);
        }

        void SetAttribute(IUrl url, FileAttributes attribute, bool value)
        {
            var path = url.ToFileSystemPath();
            var attributes = File.GetAttributes(path);
            // Only the one flag changes; example: Hidden|Archive with Hidden cleared gives
            // Archive.
            File.SetAttributes(path, value ? attributes | attribute : attributes & ~attribute);
        }

        public void DeleteFile(IUrl url)
        {
            var path = url.ToFileSystemPath();
            // A missing file is no error; the attributes are set to Normal first so a read-only
            // file is deleted too.
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        /// <summary>Deletes the file; force: a read-only file too (otherwise it throws).</summary>
        public void DeleteFile(IUrl url, bool force)
        {
            // Without force, File.Delete throws on a read-only file.
            if (force)
                DeleteFile(url);
            else if (File.Exists(url.ToFileSystemPath()))
                File.Delete(url.ToFileSystemPath());
        }

        public bool TryDeleteFile(IUrl url)
        {
            try
            {
                DeleteFile(url);
                return true;
            }
            catch (Exception ex)
            {
                ExecContext.LastException = ex;
                return false;
            }
        }

        public void CopyFile(IUrl src, IUrl target)
        {
            using (var strm = OpenFile(src))
                WriteUrl(strm, target);
        }

        /// <summary>Copies src to target; deleteOld says what happens to an existing target, readOnly to a read-only one.</summary>
        public void CopyFile(IUrl src, IUrl target, DeleteOldAction deleteOld, ReadOnlyAction readOnly)
        {
            // A missing target goes straight to the copy.
            if (DoesFileExist(target))
            {
                if (deleteOld == DeleteOldAction.Skip)
                    return;
                // The read-only check comes before any backup or delete: Skip leaves the target as
                // it is, Throw raises an IOException, and any other value clears the flag.
                if (IsReadOnly(target))
                {
                    if (readOnly == ReadOnlyAction.Skip)
                        return;
                    if (readOnly == ReadOnlyAction.Throw)
                        throw new IOException("The file {0} is read-only.".Fmt(target.ToFileSystemPath()));
                    SetReadOnly(target, false);
                }
                // The backup is taken before the delete so the old content survives; any deleteOld
                // other than Skip and BackupAndDelete deletes without a backup.
                if (deleteOld == DeleteOldAction.BackupAndDelete)
                    BackupFile(target);
                DeleteFile(target);
            }
            CopyFile(src, target);
        }

        /// <summary>
        /// Copies the files of src into target (the subfolders too when op is Deep/Recurse). copy says which
        /// files are copied, folders whether empty and hidden ones are, readOnly what happens to a read-only
        /// file in target, post what is done to each copied file.
        /// </summary>
        public void CopyFolderContents(FileCopy copy, IUrl src, IUrl target, FileTreeOperation op, FolderCopy folders, ReadOnlyAction readOnly, PostCopyAction post)
        {
            var srcPath = src.ToFileSystemPath();
            // The target folder is created unless folders is SkipEmpty and the source folder has
            // no files or subfolders.
            if (folders != FolderCopy.SkipEmpty || Directory.GetFileSystemEntries(srcPath).Length > 0)
                CreateFolder(target);
            foreach (var file in Directory.GetFiles(srcPath))
            {
                var from = new Url(file);
                var to = target.AddFile(from.Name);
                // Hidden files are skipped unless folders is IncludeHidden.
                if (folders != FolderCopy.IncludeHidden && IsHidden(from))
                    continue;
                bool exists = DoesFileExist(to);
                // Changed means the target exists and differs from the source in last write time
                // or byte size; the contents are not compared.
                bool changed = exists && (GetLastWriteTime(from) != GetLastWriteTime(to) || GetByteSize(from) != GetByteSize(to));
                // CopyNew copies only files missing from target, CopyChanged only existing files
                // that changed, and CopyNewAndChanged both; any other FileCopy value copies every
                // file.
                if ((copy == FileCopy.CopyNew && exists) || (copy == FileCopy.CopyChanged && !changed) || (copy == FileCopy.CopyNewAndChanged && exists && !changed))
                    continue;
                CopyFile(from, to, DeleteOldAction.Delete, readOnly);
                // The source's write time is carried over so that a later CopyChanged run sees the
                // file as unchanged; this step is left out for read-only targets.
                if (!IsReadOnly(to))
                    SetLastWriteTime(to, GetLastWriteTime(from));
                // MakeReadOnly sets the flag on the copy; any other value except None clears it.
                if (post != PostCopyAction.None)
                    SetReadOnly(to, post == PostCopyAction.MakeReadOnly);
            }
            if (op != FileTreeOperation.Deep)
                return;
            foreach (var dir in Directory.GetDirectories(srcPath))
            {
                var from = new Url(dir, true);
                // Hidden subfolders are skipped too unless folders is IncludeHidden.
                if (folders != FolderCopy.IncludeHidden && (File.GetAttributes(dir) & FileAttributes.Hidden) != 0)
                    continue;
                // The same options apply in each subfolder, whose target is a folder of the same
                // name under target.
                CopyFolderContents(copy, from, target.AddFolder(Path.GetFileName(dir)), op, folders, readOnly, post);
            }
        }

        /// <summary>Extracts every entry of the zip archive into folder, replacing files there.</summary>
        public void ExtractZip(IUrl zip, IUrl folder)
        {
            // The folder is created first; existing files with an entry's name are overwritten
            // without asking.
            CreateFolder(folder);
            using (var archive = Ionic.Zip.ZipFile.Read(zip.ToFileSystemPath()))
                archive.ExtractAll(folder.ToFileSystemPath(), Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
        }

        /// <summary>Copies the file to a new ".bak" file beside it.</summary>
        public void BackupFile(IUrl url)
        {
            // GenerateUniqueUrl gives each backup its own name, so an earlier backup is never
            // overwritten.
            CopyFile(url, GenerateUniqueUrl(url.AddExtension("bak")));
        }

        /// <summary>Copies the file into backupFolder, beside earlier backups.</summary>
        public void BackupFile(IUrl backupFolder, IUrl url)
        {
            CopyFile(url, GenerateUniqueUrl(backupFolder.AddFile(url.Name)));
        }

        /// <summary>A temporary file url in the application's temp folder.</summary>
        public IUrl GenerateTemporary(string extension)
        {
            // The GUID in "N" form is 32 hex digits without hyphens, used as the file name.
            return GenerateTemporary(Guid.NewGuid().ToString("N"), extension);
        }

        /// <summary>A new temporary file url whose name starts with name.</summary>
        public IUrl GenerateTemporary(string name, string extension)
        {
            // Falls back to the system temp folder when no application temp path is set.
            IUrl folder = Url.ApplicationTempPath ?? new Url(Path.GetTempPath(), true);
            CreateFolder(folder);
            return GenerateUniqueUrl(folder.AddFile(name, extension));
        }

        /// <summary>Returns url itself or, when that exists, the first free "name (n).ext" beside it.</summary>
        public IUrl GenerateUniqueUrl(IUrl url)
        {
            IUrl res = url;
            // Numbering starts at 2 and stops at the first name for which DoesExist is false;
            // example: with report.txt and "report (2).txt" present, "report (3).txt" is returned.
            for (int i = 2; res.DoesExist(); i++)
                res = url.ToFolder().AddFile("{0} ({1})".Fmt(url.NameWithoutExtension, i), url.Extension);
            return res;
        }

        public bool IsReadOnly(IUrl url)
        {
            // File.GetAttributes throws when the file does not exist.
            return (File.GetAttributes(url.ToFileSystemPath()) & FileAttributes.ReadOnly) != 0;
        }

        public bool IsHidden(IUrl url)
        {
            return (File.GetAttributes(url.ToFileSystemPath()) & FileAttributes.Hidden) != 0;
        }

        public long GetByteSize(IUrl url)
        {
            // FileInfo.Length throws for a missing file; TryGetByteSize checks existence first.
            return new FileInfo(url.ToFileSystemPath()).Length;
        }

        public DateTime GetCreationTime(IUrl url)
        {
            return File.GetCreationTime(url.ToFileSystemPath());
        }

        public DateTime GetLastAccessTime(IUrl url)
        {
            return File.GetLastAccessTime(url.ToFileSystemPath());
        }

        public DateTime GetLastWriteTime(IUrl url)
        {
            return File.GetLastWriteTime(url.ToFileSystemPath());
        }

        public void SetCreationTime(IUrl url, DateTime d)
        {
            File.SetCreationTime(url.ToFileSystemPath(), d);
        }

        public void SetLastAccessTime(IUrl url, DateTime d)
        {
            File.SetLastAccessTime(url.ToFileSystemPath(), d);
        }

        public void SetLastWriteTime(IUrl url, DateTime d)
        {
            File.SetLastWriteTime(url.ToFileSystemPath(), d);
        }

        public long TryGetByteSize(IUrl url)
        {
            // A missing file gives -1 here, and DateTime.MinValue in the time variants, instead of
            // throwing.
            return DoesFileExist(url) ? GetByteSize(url) : -1;
        }

        public DateTime TryGetCreationTime(IUrl url)
        {
            return DoesFileExist(url) ? GetCreationTime(url) : DateTime.MinValue;
        }

        public DateTime TryGetLastAccessTime(IUrl url)
        {
            return DoesFileExist(url) ? GetLastAccessTime(url) : DateTime.MinValue;
        }

        public DateTime TryGetLastWriteTime(IUrl url)
        {
            return DoesFileExist(url) ? GetLastWriteTime(url) : DateTime.MinValue;
        }

        #endregion
    }
}
