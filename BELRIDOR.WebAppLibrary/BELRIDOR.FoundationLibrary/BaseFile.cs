/*
 * Base for a document loaded from a URL, a string or a stream, where subclasses supply the parsing
 * through the Load1 overloads and any derived data through Cache. Every public Load path ends with
 * CacheRoot, which runs Cache inside a nesting counter exposed as WithinCaching, so the counter is
 * nonzero while Cache runs. Loading from a URL also records SourceUrl and LoadTime, which
 * TryReloadIfNeeded compares with the file's last write time to reload a changed local file.
 * TryLoad turns a load failure into a false result and stores the exception in the ExecContext
 * inherited from Controller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BELRIDOR.FoundationLibrary
{
    public class BaseFile : Controller
    {
        private IUrl _mSourceUrl = null;
        private int _withinCaching;
        private DateTime _loadTime;

        public int CountOccurrences(IFindTextSource ls)
        {
            return CountOccurrences1(ls);
        }

        protected virtual int CountOccurrences1(IFindTextSource ls)
        {
            throw new NotImplementedException();
        }

        public int WithinCaching
        {
            get
            {
                return this._withinCaching;
            }
            set
            {
                this._withinCaching = value;
            }
        }

        public DateTime LoadTime
        {
            get
            {
                return this._loadTime;
            }
            set
            {
                this._loadTime = value;
            }
        }

        public IUrl SourceUrl
        {
            get
            {
                return _mSourceUrl;
            }
            set
            {
                _mSourceUrl = value;
            }
        }

        /// <summary>
        /// Null when no source has been set; otherwise the folder of the source URL.
        /// </summary>
        public IUrl BaseFolder
        {
            get
            {
                if (SourceUrl == null)
                {
                    return null;
                }
                else
                    return SourceUrl.ToFolder();
            }
        }
        public BaseFile()
        {

        }
        /// <summary>
        /// SourceUrl and LoadTime are set before Load1, so they stay updated even if Load1 throws.
        /// LoadTime is taken before parsing, so a file written during parsing later compares as
        /// newer and is reloaded.
        /// </summary>
        public void Load(IUrl start)
        {
            _mSourceUrl = start;
            LoadTime = DateTime.Now;
            Load1();
            CacheRoot();
        }

        /// <summary>
        /// Returns true when nothing needs reloading: no source, a non-local source, or a file not
        /// written since LoadTime. Otherwise it returns TryLoad's result and calls OnReloaded only
        /// on success.
        /// </summary>
        public bool TryReloadIfNeeded()
        {
            if (SourceUrl != null && SourceUrl.IsLocalFile)
            {
                if (SourceUrl.TryGetLastWriteTime() > LoadTime)
                {
                    bool bb = TryLoad();
                    if(bb)
                        OnReloaded() ;
                    return bb;
                }
            }

            return true;

        }

        protected virtual void OnReloaded()
        {
        }
        

        /// <summary>
        /// Unlike Load(IUrl), the string and stream loads leave SourceUrl and LoadTime unchanged,
        /// so TryReloadIfNeeded and the parameterless link methods still use any earlier URL.
        /// </summary>
        public void Load(string str)
        {
            using (StringReader s = new StringReader(str))
            {
                Load1(s);
                CacheRoot();
            }
        }

        /// <summary>
        /// The stream is not disposed here, so the caller keeps ownership of it.
        /// </summary>
        public void Load(Stream strm)
        {
            Load1(strm);

            CacheRoot();
        }

        public void Recache()
        {
            CacheRoot();
        }

        /// <summary>
        /// The finally block restores the counter even when Cache throws, which keeps WithinCaching
        /// balanced. For example, a nested call sees 2 inside it and 0 after both calls return.
        /// </summary>
        protected void CacheRoot()
        {
            try
            {
                WithinCaching += 1;
                Cache();
            }
            finally
            {
                WithinCaching -= 1;
            }
        }

        public bool TryLoad()
        {
            return TryLoad(SourceUrl);
        }
        public bool TryLoad(IUrl start)
        {
            // Clears the previous error first. After a false return, LastException is null for a
            // missing local file and holds the caught exception for a failed load.
            this.ExecContext.LastException = null;
            if (start.IsLocalFile && !start.DoesFileExist())
            {
                return false;
            }

            try
            {
                Load(start);
                return true;
            }
            catch (Exception e)
            {
                ExecContext.LastException = e;
                return false;
            }
        }

        public virtual BaseFile Clone()
        {
            throw new NotImplementedException();
        }

        protected virtual void Load1()
        {
            throw new NotImplementedException();
        }
        protected virtual void Load1(TextReader ls)
        {
            throw new NotImplementedException();
        }
        protected virtual void Load1(Stream strm)
        {
            throw new NotImplementedException();
        }
        protected virtual void Cache()
        {
        }
        protected virtual void Uncache()
        {
        }

        /// <summary>
        /// Both parameterless forms use SourceUrl as the base, which stays null after string or
        /// stream loads unless a URL was loaded earlier.
        /// </summary>
        public int MakeAbsoluteLinks()
        {
            return MakeAbsoluteLinks(SourceUrl);
        }

        public int MakeRelativeLinks()
        {
            return MakeRelativeLinks(SourceUrl);
        }

        public virtual int MakeRelativeLinks(IUrl uf)
        {
            throw new NotImplementedException();
        }

        public virtual int MakeAbsoluteLinks(IUrl uf)
        {
            throw new NotImplementedException();
        }

        public virtual int PatchLinks(IDictionary<IUrl,IUrl> map)
        {
            throw new NotImplementedException();
        }
    }

}
