/*
 * Gives lazy access to the separate parts of a Flare help system: alias, browse sequence,
 * concepts, index, search database, skin and table of contents. On first use, each part resolves
 * its URL from Root under a fixed key, relative to SourceUrl. It then creates the matching file
 * object, copies RootFolder and ContentFolder into it, loads it and caches it in a field. Cache
 * sets both folders to BaseFolder. A part first read before Cache runs therefore gets whatever
 * folder values were set at that time, and keeps them. The glossary is only resolved to a URL and
 * is never loaded here.
 */
using BELRIDOR.FoundationLibrary;
using System;

namespace BELRIDOR.AppLibrary
{
    public class FlareHelpSystemFile : HelpSystemFile
    {
        private FlareAliasHelpSystemFile _mAliasFile;
        private FlareTocHelpSystemFile _mBrowseSequenceFile;
        private FlareConceptsHelpSystemFile _mConceptsFile;
        private IUrl _mGlossaryFilePath;
        private FlareIndexHelpSystemFile _mIndexFile;
        private FlareSearchDatabaseHelpSystemFile _mSearchDatabaseFile;
        private FlareSkinHelpSystemFile _mSkinFile;
        private FlareTocHelpSystemFile _mTocFile;
        /// <summary>
        /// The field is assigned before Load, so if Load throws, later reads return this same
        /// instance without loading again. All six loaded parts follow this pattern.
        /// </summary>
        public FlareAliasHelpSystemFile AliasFile
        {
            get
            {
                if (this._mAliasFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("Alias", this.SourceUrl);
                    this._mAliasFile = new FlareAliasHelpSystemFile();
                    this._mAliasFile.RootFolder = this.RootFolder;
                    this._mAliasFile.ContentFolder = this.ContentFolder;
                    this._mAliasFile.Load(location);
                }
                return this._mAliasFile;
            }
        }
        /// <summary>
        /// Browse sequences are read with the same file type as the table of contents.
        /// </summary>
        public FlareTocHelpSystemFile BrowseSequenceFile
        {
            get
            {
                if (this._mBrowseSequenceFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("BrowseSequence", this.SourceUrl);
                    this._mBrowseSequenceFile = new FlareTocHelpSystemFile();
                    this._mBrowseSequenceFile.RootFolder = this.RootFolder;
                    this._mBrowseSequenceFile.ContentFolder = this.ContentFolder;
                    this._mBrowseSequenceFile.Load(location);
                }
                return this._mBrowseSequenceFile;
            }
        }
        public FlareConceptsHelpSystemFile ConceptsFile
        {
            get
            {
                if (this._mConceptsFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("Concepts", this.SourceUrl);
                    this._mConceptsFile = new FlareConceptsHelpSystemFile();
                    this._mConceptsFile.RootFolder = this.RootFolder;
                    this._mConceptsFile.ContentFolder = this.ContentFolder;
                    this._mConceptsFile.Load(location);
                }
                return this._mConceptsFile;
            }
        }
        /// <summary>
        /// Only the URL is cached. If resolving returns null, the lookup is repeated on every read.
        /// </summary>
        public IUrl GlossaryFilePath
        {
            get
            {
                if (this._mGlossaryFilePath == null)
                {
                    this._mGlossaryFilePath = this.Root.GetResolvedUrl("Glossary", this.SourceUrl);
                }
                return this._mGlossaryFilePath;
            }
        }
        public FlareIndexHelpSystemFile IndexFile
        {
            get
            {
                if (this._mIndexFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("Index", this.SourceUrl);
                    this._mIndexFile = new FlareIndexHelpSystemFile();
                    this._mIndexFile.RootFolder = this.RootFolder;
                    this._mIndexFile.ContentFolder = this.ContentFolder;
                    this._mIndexFile.Load(location);
                }
                return this._mIndexFile;
            }
        }
        public FlareSearchDatabaseHelpSystemFile SearchDatabaseFile
        {
            get
            {
                if (this._mSearchDatabaseFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("SearchDatabase", this.SourceUrl);
                    this._mSearchDatabaseFile = new FlareSearchDatabaseHelpSystemFile();
                    this._mSearchDatabaseFile.RootFolder = this.RootFolder;
                    this._mSearchDatabaseFile.ContentFolder = this.ContentFolder;
                    this._mSearchDatabaseFile.Load(location);
                }
                return this._mSearchDatabaseFile;
            }
        }
        public FlareSkinHelpSystemFile SkinFile
        {
            get
            {
                if (this._mSkinFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("Skin", this.SourceUrl);
                    this._mSkinFile = new FlareSkinHelpSystemFile();
                    this._mSkinFile.RootFolder = this.RootFolder;
                    this._mSkinFile.ContentFolder = this.ContentFolder;
                    this._mSkinFile.Load(location);
                }
                return this._mSkinFile;
            }
        }
        public FlareTocHelpSystemFile TocFile
        {
            get
            {
                if (this._mTocFile == null)
                {
                    IUrl location = this.Root.GetResolvedUrl("Toc", this.SourceUrl);
                    this._mTocFile = new FlareTocHelpSystemFile();
                    this._mTocFile.RootFolder = this.RootFolder;
                    this._mTocFile.ContentFolder = this.ContentFolder;
                    this._mTocFile.Load(location);
                }
                return this._mTocFile;
            }
        }
        protected override void Cache()
        {
            base.Cache();
            // Both folders come from BaseFolder once the base Cache has run, so content and root
            // share one folder.
            this.ContentFolder = this.BaseFolder;
            this.RootFolder = this.BaseFolder;
        }
        /// <summary>
        /// Uses GetRootUrl with RootFolder rather than GetResolvedUrl, and is recomputed on every
        /// call instead of being cached.
        /// </summary>
        public IUrl LookupDefaultTopic()
        {
            return this.Root.GetRootUrl("DefaultUrl", this.RootFolder, this.SourceUrl);
        }
    }

}
