/*
 * Gives one API for adding, reading, listing, checking and deleting entries of a zip-format
 * archive addressed by IUrl, backed by either a System.IO.Packaging Package or an Ionic.Zip
 * ZipFile. Load chooses the engine from the URL scheme and extension, Create always makes a
 * Package, and the other members test _mInnerFile first to decide which engine handles the call.
 * For .zip and .xap files opened as a Package, entries that are not package parts are reached
 * through the package's inner archive object. ChangeCount and OpenCounter steer Close, which must
 * run to release the file and delete any temporary copy.
 */
namespace BELRIDOR.FoundationLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.IO.Packaging;
    using System.Xml.Linq;
    using Ionic.Zip;

    public class ZipFile : DisposableController
    {
        #region Fields

        /// <summary>
        /// Relationship type that AddFile1 and AssurePart attach from the package root to each part
        /// they create.
        /// </summary>
        private const string _cmPackageRelationshipType = "http://schemas.web-analysis.net/package";
        /// <summary>
        /// Content type given to every part this class creates; the Package branch of
        /// EnumerateRelativeFiles lists only parts with this type.
        /// </summary>
        private const string _cmPackageDataType = "generic/generic";
        /// <summary>
        /// Cache of caller-parsed objects keyed by IUrl, filled through SetCachedDocument; nothing
        /// in this class clears it, Close included.
        /// </summary>
        private Dictionary<IUrl, Object> _mDocuments = new Dictionary<IUrl, Object>();
        private int _mOpenCounter;
        private Package _mPackage;
        /// <summary>
        /// Set instead of _mPackage when the Ionic.Zip engine is used; Unpack, AssurePart,
        /// DeleteFile and GetInternalArchive throw NotImplementedException in that case.
        /// </summary>
        private Ionic.Zip.ZipFile _mInnerFile;
        /// <summary>
        /// Temporary copy made when a jar is loaded from a non-file scheme; Close deletes it.
        /// </summary>
        private IUrl _mTempBackend;

        #endregion

        /// <summary>
        /// Last write time of the source file, taken at Create or Load only when the file exists.
        /// </summary>
        public DateTime LoadTime { get; set; }

        public IUrl SourceUrl { get; set; }

        public IUrl ReferenceFolder { get; set; }

        public bool IsGlobal { get; set; }

        public int ChangeCount { get; set; }

        /// <summary>
        /// Decided by extension alone: true for .zip or .xap sources, which turns on the
        /// inner-archive fallback for entries that are not package parts.
        /// </summary>
        public bool IsStandardZipFile
        {
            get { return SourceUrl.HasExtensionIn("zip;xap"); }
        }

        /// <summary>
        /// Folder holding the archive, or null without SourceUrl; Package part paths are made
        /// relative to it when listing.
        /// </summary>
        public IUrl BaseUrl
        {
            get
            {
                if (SourceUrl == null)
                    return null;
                return SourceUrl.ToFolder();
            }
        }

        /// <summary>
        /// Count of outstanding opens that Close checks for global archives; a negative value
        /// throws.
        /// </summary>
        internal int OpenCounter
        {
            get { return _mOpenCounter; }
            set
            {
                _mOpenCounter = value;
                if (value < 0)
                    throw new Exception("ZIP: Open count < 0");
            }
        }

        /// <summary>
        /// Base-class cleanup hook, which here closes the archive.
        /// </summary>
        protected override void Clear()
        {
            Close();
        }

        /// <summary>
        /// Replaces any file at url: it is deleted, its folder is created, and a new Package is
        /// opened with FileMode.CreateNew, holding the file until Close.
        /// </summary>
        public void Create(IUrl url)
        {
            if (url.DoesFileExist())
                FileSystem.Default.DeleteFile(url);

            FileSystem.Default.CreateFolder(url.ToFolder());

            _mPackage = Package.Open(url.ToFileSystemPath(), FileMode.CreateNew);
            SourceUrl = url;
            if (SourceUrl.DoesFileExist())
                LoadTime = SourceUrl.GetLastWriteTime();
        }

        public void Load(IUrl url)
        {
            Load(url, FileAccess.ReadWrite, FileShare.None);
        }

        public void LoadReadOnly(IUrl url)
        {
            Load(url, FileAccess.Read, FileShare.None);
        }

        /// <summary>
        /// For embedded, manifest, system-pack or in-zip schemes, a jar is copied to a temporary
        /// file and opened with Ionic.Zip, and anything else is opened as a Package over a stream.
        /// For other URLs, Silverlight, Android app and jar extensions open with Ionic.Zip and all
        /// remaining files open as a Package. For example, a .jar under the in-zip scheme takes the
        /// temporary-copy path, and Close later deletes that copy.
        /// </summary>
        public void Load(IUrl url, FileAccess access, FileShare share)
        {
            var isJar = url.HasExtensionIn(FileExtensions.JavaArchive.Extensions);
            if (url.Scheme == Url.EmbeddedScheme || url.Scheme == Url.ManifestScheme ||
                url.Scheme == Url.SystemPackScheme || url.Scheme == url.InZipScheme)
            {
                if (isJar)
                {
                    _mTempBackend = FileSystem.Default.GenerateTemporary(url.Extension);
                    FileSystem.Default.CopyFile(url, _mTempBackend);
                    _mInnerFile = new Ionic.Zip.ZipFile(_mTempBackend.ToFileSystemPath());
                }
                else
                    _mPackage = Package.Open(FileSystem.Default.OpenFile(url));
            }
            else if (url.HasExtensionIn(FileExtensions.Silverlight.Extensions) || 
                     url.HasExtensionIn(FileExtensions.AndroidApp.Extensions) || isJar)
            {
                _mInnerFile = new Ionic.Zip.ZipFile(url.ToFileSystemPath());
            }
            else
                _mPackage = Package.Open(url.ToFileSystemPath(), FileMode.Open, access, share);
            SourceUrl = url;
            if (SourceUrl.DoesFileExist())
                LoadTime = SourceUrl.GetLastWriteTime();
        }

        /// <summary>
        /// Writes each part whose content type does not start with application/vnd into folder,
        /// using the part URI as the relative path and creating subfolders as needed; works only
        /// with the Package engine.
        /// </summary>
        public void Unpack(IUrl folder)
        {
            if (_mInnerFile != null)
                throw new NotImplementedException();

            var parts = _mPackage.GetParts();
            foreach (var part in parts)
            {
                if (!part.ContentType.StartsWith("application/vnd"))
                {
                    IUrl uf = folder.AddFile(part.Uri.ToString());
                    FileSystem.Default.CreateFolder(uf.ToFolder());
                    FileSystem.Default.WriteUrl(part.GetStream(), uf);
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is stored for url; the direct cast throws InvalidCastException
        /// if the stored object is not a T.
        /// </summary>
        public T GetCachedDocument<T>(IUrl url) where T : class
        {
            Object o;
            if (_mDocuments.TryGetValue(url, out o))
                return (T) o;
            return null;
        }

        /// <summary>
        /// Adds or replaces the cached object for url.
        /// </summary>
        public void SetCachedDocument(IUrl url, Object o)
        {
            _mDocuments[url] = o;
        }

        /// <summary>
        /// Stores the file under its path relative to ReferenceFolder, or under its bare name when
        /// no relative path results.
        /// </summary>
        public void AddFile(IUrl url)
        {
            using (var strm = FileSystem.Default.OpenFile(url))
            {
                AddFile(url, strm, null);
            }
        }

        /// <summary>
        /// Reads content from url but stores it under the entry path derived from asRel.
        /// </summary>
        public void AddFile(IUrl url, IUrl asRel)
        {
            using (var strm = FileSystem.Default.OpenFile(url))
            {
                AddFile(asRel, strm);
            }
        }

        /// <summary>
        /// Stores the file under name exactly, bypassing the ReferenceFolder mapping.
        /// </summary>
        public void AddFileAs(IUrl url, String name)
        {
            using (var strm = FileSystem.Default.OpenFile(url))
            {
                AddFile(url, strm, name);
            }
        }

        /// <summary>
        /// Add byte[] as a Url to this ZipFile. The Url given is 
        /// made relative to the this.ReferenceFolder of the ZipFile
        /// first. The path components of the URL are then used as sub
        /// folders in the ZipFile.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="bytes"></param>
        public void AddFile(IUrl url, byte[] bytes)
        {
            using (var mem = new MemoryStream(bytes))
            {
                AddFile(url, mem);
            }
        }

        /// <summary>
        /// Uses StreamWriter's default encoding, UTF-8 without a byte-order mark; the buffer is
        /// rewound because writing leaves it at the end, and without that the entry would be copied
        /// from the end.
        /// </summary>
        public void AddFile(IUrl url, String text)
        {
            using (var memStream = new MemoryStream())
            {
                var sw = new StreamWriter(memStream);
                sw.Write(text);
                sw.Flush();
                memStream.Flush();
                memStream.Position = 0;

                AddFile(url, memStream);
            }
        }

        public void AddFile(IUrl url, String text, System.Text.Encoding encoding)
        {
            using (var memStream = new MemoryStream())
            {
                // leaveOpen is true, so disposing the writer flushes the text without closing
                // memStream, which is read below.
                using (var sw = new StreamWriter(memStream, encoding, 4096, true))
                {
                    sw.Write(text);
                }

                memStream.Position = 0;
                AddFile(url, memStream);
            }
        }

        public void AddFile(IUrl url, Stream strm)
        {
            AddFile1(url, strm, null);
        }

        public void AddFile(IUrl url, Stream strm, String name)
        {
            AddFile1(url, strm, name);
        }

        /// <summary>
        /// Derives the entry path from url relative to ReferenceFolder, falls back to the bare file
        /// name when ToRelative yields no relative URL, and lets name override both. For example,
        /// if ToRelative gives img/a.png, that is the entry, and if not, a.png is used. Each call
        /// raises ChangeCount, which makes Close save an Ionic archive.
        /// </summary>
        protected void AddFile1(IUrl url, Stream strm, String name)
        {
            ChangeCount++;
            url = url.ToPathOnly();
            IUrl rel = url.ToRelative(ReferenceFolder);
            if (!rel.IsRelative)
                rel = new Url(url.Name);
            if (name != null)
                rel = new Url(name);

            if (_mInnerFile != null)
            {
                // Ionic engine: an entry with the same key is removed first, so the new content
                // replaces it.
                string key = rel.ToFileSystemPath();
                if (_mInnerFile.ContainsEntry(key))
                    _mInnerFile.RemoveEntry(key);
                _mInnerFile.AddEntry(key, FileSystem.CopyStream(strm));
                return;
            }

            // Package engine: CreatePartUri turns img/a.png into /img/a.png, and an existing part
            // is deleted so the new content replaces it.
            var relUri = new Uri(rel.ToString(), UriKind.Relative);
            var partUri = PackUriHelper.CreatePartUri(relUri);
            PackagePart packagePart = null;
            
            if (_mPackage.PartExists(partUri))
                _mPackage.DeletePart(partUri);
            
            if (packagePart == null)
            {
                // Parts get the generic content type, maximum compression and a root relationship,
                // and listing depends on that content type.
                packagePart = _mPackage.CreatePart(partUri, _cmPackageDataType, CompressionOption.Maximum);
                _mPackage.CreateRelationship(packagePart.Uri, TargetMode.Internal, _cmPackageRelationshipType);
            }

            using (var stream = packagePart.GetStream())
                FileSystem.CopyToStream(strm, stream);
        }

        /// <summary>
        /// Ensures a part exists for url with the same path mapping as AddFile1, leaving an
        /// existing part and its content as they are; ChangeCount rises even when nothing is
        /// created.
        /// </summary>
        public void AssurePart(IUrl url)
        {
            ChangeCount++;
            url = url.ToPathOnly();
            IUrl rel = url.ToRelative(ReferenceFolder);
            if (!rel.IsRelative)
                rel = new Url(url.Name);

            if (_mInnerFile != null)
                throw new NotImplementedException();

            var relUri = new Uri(rel.ToString(), UriKind.Relative);
            var partUri = PackUriHelper.CreatePartUri(relUri);
            PackagePart packagePart = null;
            if (!_mPackage.PartExists(partUri))
            {
                packagePart = _mPackage.CreatePart(partUri, _cmPackageDataType, CompressionOption.Maximum);
                _mPackage.CreateRelationship(packagePart.Uri, TargetMode.Internal, _cmPackageRelationshipType);
            }
        }

        /// <summary>
        /// Global archives first notify FileSystem.Default and release their resources only when
        /// OpenCounter is zero or below; non-global archives release them at once. The Ionic
        /// archive is saved only when ChangeCount is positive, then disposed, and any temporary jar
        /// copy is deleted. Each release step nulls its field, so repeating it does nothing.
        /// </summary>
        public void Close()
        {
            if (IsGlobal)
            {
                FileSystem.Default.CloseZipFile(SourceUrl);
                if (_mOpenCounter <= 0)
                {
                    if (_mPackage != null)
                    {
                        _mPackage.Close();
                        _mPackage = null;
                    }

                    if (_mInnerFile != null)
                    {
                        if (ChangeCount > 0)
                            _mInnerFile.Save();
                        _mInnerFile.Dispose();
                        _mInnerFile = null;
                    }

                    if (_mTempBackend != null)
                    {
                        FileSystem.Default.TryDeleteFile(_mTempBackend);
                        _mTempBackend = null;
                    }
                }
            }
            else
            {
                if (_mPackage != null)
                {
                    _mPackage.Close();
                    _mPackage = null;
                }

                if (_mInnerFile != null)
                {
                    if (ChangeCount > 0)
                        _mInnerFile.Save();
                    _mInnerFile.Dispose();
                    _mInnerFile = null;
                }

                if (_mTempBackend != null)
                {
                    FileSystem.Default.TryDeleteFile(_mTempBackend);
                    _mTempBackend = null;
                }
            }
        }

        /// <summary>
        /// Returns the inner archive object that the Package holds in its non-public _zipArchive
        /// field, which the standard-zip fallbacks call into; Package engine only.
        /// </summary>
        protected object GetInternalArchive()
        {
            if (_mInnerFile != null)
                throw new NotImplementedException();
            return _mPackage.GetNonPublicField("_zipArchive");
        }

        /// <summary>
        /// An in-zip URL is first reduced to the path inside the archive. When no part exists and
        /// the file is a standard zip, the entry is removed through the inner archive before
        /// DeletePart runs.
        /// </summary>
        public void DeleteFile(IUrl url)
        {
            ChangeCount++;
            url = url.ToPathOnly();
            IUrl inzip = url;
            if (url.IsWithinZipFile)
                inzip = url.ExtractZipFile(out var zipfile);

            if (_mInnerFile != null)
                throw new NotImplementedException();

            var relUri = new Uri(inzip.ToString(), UriKind.Relative);
            var partUri = PackUriHelper.CreatePartUri(relUri);
            if (!_mPackage.PartExists(partUri))
            {
                if (IsStandardZipFile)
                {
                    // entries that are not defined as parts can still be removed from the underlying archive
                    var iz = GetInternalArchive();
                    iz.CallNonPublicMethod("DeleteFile", inzip.ToString());
                }
            }

            _mPackage.DeletePart(partUri);
        }

        /// <summary>
        /// Buffers the whole entry in memory and rewinds it, so the caller gets a seekable stream
        /// that stays usable after the entry stream is disposed.
        /// </summary>
        public MemoryStream MapFile(IUrl uf)
        {
            var ms = new MemoryStream();
            using (var strm = GetStream(uf))
            {
                FileSystem.CopyToStream(strm, ms);
            }
            ms.Position = 0;
            return ms;
        }

        public Stream GetStream(IUrl url)
        {
            return GetStream(url, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Ionic engine: entries match case-insensitively against the path with forward slashes or
        /// backslashes, so a/b.txt also finds an entry stored as a\b.txt. The match is extracted
        /// into a rewound MemoryStream, mode and access are ignored, and a missing entry throws
        /// ArgumentException.
        /// </summary>
        public Stream GetStream(IUrl url, FileMode mode, FileAccess access)
        {
            url = url.ToPathOnly();
            IUrl inzip = url;
            if (url.IsWithinZipFile)
                inzip = url.ExtractZipFile(out var zipfile);
            
            if (_mInnerFile != null)
            {
                var name = inzip.ToString();
                var win = name.Replace('/', '\\');
                foreach (var ze in _mInnerFile.Entries)
                {
                    if (ze.FileName.EqualsIgnoreCase(name) || ze.FileName.EqualsIgnoreCase(win))
                    {
                        var ms = new MemoryStream();
                        ze.Extract(ms);
                        ms.Position = 0;
                        return ms;
                    }
                }
                throw new ArgumentException();
            }

            var relUri = new Uri(inzip.ToString(), UriKind.Relative);
            var partUri = PackUriHelper.CreatePartUri(relUri);
            
            // A standard-zip entry that is not a part is opened through the inner archive with the
            // given mode and access; otherwise Package.GetPart is used, which throws when the part
            // is absent.
            if (!_mPackage.PartExists(partUri))
            {
                if (IsStandardZipFile)
                {
                    var iz = GetInternalArchive();
                    var zi = iz.CallNonPublicMethod("GetFile", inzip.ToString());
                    var strm = (Stream) zi.CallNonPublicMethod("GetStream", mode, access);
                    strm.Position = 0;
                    return strm;
                }
            }

            var part = _mPackage.GetPart(partUri);
            var ret = part.GetStream(mode, access);
            ret.Position = 0;
            return ret;
        }


        /// <summary>
        /// Follows GetStream's lookup without opening anything: false for a null inner path, the
        /// same slash-insensitive name match for Ionic, and for standard zips the inner archive's
        /// answer read through Value.GetBoolValue with false as default.
        /// </summary>
        public bool DoesFileExist(IUrl url)
        {
            url = url.ToPathOnly();
            IUrl inzip = url;
            if (url.IsWithinZipFile)
                inzip = url.ExtractZipFile(out var zipfile);
            if (inzip == null)
                return false;

            if (_mInnerFile != null)
            {
                var zn = inzip.ToString();
                var windowsEntryName = zn.Replace('/', '\\');
                foreach (var fn in _mInnerFile.EntryFileNames)
                {
                    if (fn.EqualsIgnoreCase(zn) || fn.EqualsIgnoreCase(windowsEntryName))
                        return true;
                }
                return false;
            }

            var relUri = new Uri(inzip.ToString(), UriKind.Relative);
            var partUri = PackUriHelper.CreatePartUri(relUri);
            if (!_mPackage.PartExists(partUri))
            {
                if (IsStandardZipFile)
                {
                    var iz = GetInternalArchive();
                    var ret = iz.CallNonPublicMethod("FileExists", inzip.ToString());
                    return Value.GetBoolValue(ret, false);
                }
            }
            return _mPackage.PartExists(partUri);
        }

        /// <summary>
        /// Get an XDocument from a path inside zip
        /// </summary>
        public XDocument ReadDocument(String name)
        {
            return ReadDocument(new Url(name));
        }

        /// <summary>
        /// Get an XDocument from a url inside the zip file
        /// </summary>
        public XDocument ReadDocument(IUrl url)
        {
            using (var strm = GetStream(url))
            using (var sr = new StreamReader(strm))
                return XDocument.Load(sr);
        }

        /// <summary>
        /// Get an XmlFile parse the contained zml
        /// </summary>
        public T ReadFile<T>(String url) where T : XmlFile
        {
            return ReadFile<T>(new Url(url));
        }

        /// <summary>
        /// Get an XmlFile parse the contained zml
        /// </summary>
        public T ReadFile<T>(IUrl url) where T : XmlFile
        {
            //create a new instance of the requested type.
            T ret = (T) Activator.CreateInstance(typeof(T));
            //read in the XDocument
            XDocument doc = ReadDocument(url);
            ret.Document = doc;
            return ret;
        }

        /// <summary>
        /// patterns is a wildcard list converted to regular expressions, which are matched against
        /// the entry file name only, not its folder.
        /// </summary>
        public IEnumerable<IUrl> EnumerateRelativeFiles(IUrl argfolder, String patterns)
        {
            return EnumerateRelativeFiles(argfolder, patterns.GetFileNameRegexListFromWildcardList(true));
        }

        public IEnumerable<IUrl> EnumerateFiles(IUrl argfolder, String patterns)
        {
            return EnumerateFiles(argfolder, patterns.GetFileNameRegexListFromWildcardList(true));
        }

        /// <summary>
        /// Turns each relative entry into an absolute URL under SourceUrl and gives it SourceUrl's
        /// in-zip scheme.
        /// </summary>
        protected virtual IEnumerable<IUrl> EnumerateFiles(IUrl argfolder, PatternList regs)
        {
            foreach (var resurl in EnumerateRelativeFiles(argfolder, regs))
            {
                Url abs = new Url(SourceUrl, resurl);
                abs.Scheme = SourceUrl.InZipScheme;
                yield return abs;
            }
        }

        /// <summary>
        /// Tries three sources in order and stops after the first that applies: Ionic entries, the
        /// inner archive's entry table for standard zips, and then package parts. The first two
        /// skip names ending in a slash as folders. All three require a non-empty argfolder to be a
        /// prefix of the entry and the file name to match regs.
        /// </summary>
        protected virtual IEnumerable<IUrl> EnumerateRelativeFiles(IUrl argfolder, PatternList regs)
        {
            if (_mInnerFile != null)
            {
                foreach (var ze in _mInnerFile.Entries)
                {
                    var name = ze.FileName;
                    Url relurl = new Url(name);
                    if (name.EndsWithSlashLike())
                        continue;
                    if (argfolder != null && !argfolder.IsEmpty && !argfolder.IsPrefixOf(relurl))
                        continue;
                    if (!regs.Matches(relurl.Name))
                        continue;
                    yield return relurl;
                }
                yield break;
            }
            
            if (IsStandardZipFile)
            {
                // The entry table is read as a Hashtable keyed by entry name, which covers entries
                // that are not package parts.
                var zipd = (Hashtable)GetInternalArchive().GetNonPublicProperty("ZipFileInfoDictionary");
                foreach (string name in zipd.Keys)
                {
                    // folders end with '/'
                    if (name.EndsWithSlashLike())
                        continue;

                    var relurl = new Url(name);
                    if (argfolder != null && !argfolder.IsEmpty && !argfolder.IsPrefixOf(relurl))
                        continue;
                    if (!regs.Matches(relurl.Name))
                        continue;
                    yield return relurl;
                }
                yield break;
            }

            var parts = _mPackage.GetParts();
            foreach (var part in parts)
            {
                //only return actually loaded content.
                if (part.ContentType != _cmPackageDataType)
                    continue;
                // Part URIs are resolved against SourceUrl and then made relative to BaseUrl, and
                // argfolder is compared with that relative form.
                IUrl res = new Url(part.Uri.ToString());
                res = res.ToResolved(SourceUrl);
                res = res.ToRelative(BaseUrl);

                if (argfolder != null && !argfolder.IsEmpty && !argfolder.IsPrefixOf(res))
                    continue;
                if (!regs.Matches(res.Name))
                    continue;

               yield return res;
            }
        }
    }
}
