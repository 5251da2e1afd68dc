using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace BELRIDOR.FoundationLibrary
{
	// ************************BaseFile***********************
	/// <summary>
	/// Base file type.  Has facilities for loading and saving from a URL.
	/// Provides DOM document hooks.
	/// 
	/// </summary>
	public  class BaseFile:Controller
	{

		// *************** Properties *********
		private IUrl _mSourceUrl;

		/// <summary>Counter to indicate we are within a caching call</summary>
		public int WithinCaching{get;set;}

		/// <summary>Return the date that the file was loaded</summary>
		public DateTime LoadTime {get;set;}


		/// <summary>Return the url of the source</summary>
		public IUrl SourceUrl  
		{
			get { return _mSourceUrl;}
			set { _mSourceUrl = value; }
		}
		/// <summary>Get the base folder from the source url</summary>
		public IUrl BaseFolder
		{
			// Null until a Load, a TryLoad or the first Save sets SourceUrl, so callers must
			// handle a null folder.
			get{return (SourceUrl == null)? null: SourceUrl.ToFolder();}
		}


		// *************** Constructor *********
		/// <summary>Default constructor</summary>
		public BaseFile()
		{}
	
		// **************** Loading *************
		/// <summary>Load the file</summary>
		public void Load(IUrl start)
		{
			// Set the new url
			_mSourceUrl = start;

			// Make sure it exists
            if(!start.DoesFileExist())
            {
                // SourceUrl has already been replaced at this point, so a missing file still
                // leaves SourceUrl pointing at it. TryLoad turns this exception into a false
                // return.
                string ex = "Missing file {0}".Fmt(start.ToString());
                throw new Exception(ex);
            }

			// Set the load time
			LoadTime = DateTime.Now;

			// Load the file from start
			Load1();
			// update the caching
			CacheRoot();
		}
		/// <summary>
		/// Return true if a file version has been detected.  Use to determine when to
		/// reload a file
		/// </summary>
        public bool NeedsReload()
        {
            // Only local files are checked. Save also resets LoadTime after writing, so a file
            // this object has just written is normally not reported as changed.
            if(SourceUrl != null &&
				SourceUrl.IsLocalFile &&
				SourceUrl.IsLocalFile &&
				SourceUrl.TryGetLastWriteTime() > LoadTime )
                return true;
            else
                return false;
        }

        /// <summary>Check to see if the last save time is newer, and then reload the file if possible</summary>
        public bool TryReloadIfNeeded()
        {
            // Returns true when nothing needed reloading. It returns false only when a needed
            // reload failed, and then the exception is left in ExecContext.LastException.
            // OnReloaded runs only after a successful reload.
            if(NeedsReload())
            {
                bool result = TryLoad();
                if(result == true)
                    OnReloaded();
                return result;
            }
            else
            {
                return true;
            }
        }

		/// <summary>
		/// Reload a file only if it has changed since the last load
		/// </summary>
        public void ReloadIfNeeded()
        {
			// SourceUrl must be set before calling this, because it is read without a null test. A
			// failed Load throws here, and OnReloaded is then skipped.
			if(SourceUrl.IsLocalFile &&
				SourceUrl.IsLocalFile &&
				SourceUrl.TryGetLastWriteTime() > LoadTime )
			{
				// Load resets LoadTime, so the next check compares against this reload.
				Load(SourceUrl);
				OnReloaded();
            }
        }
		/// <summary>Notification that a file has been reloaded</summary>
        protected virtual void OnReloaded()
        {}
		/// <summary>Load from a xml string</summary>
		public  void Load(string str)
		{
			// Loading from text or a stream leaves SourceUrl and LoadTime unchanged, so
			// NeedsReload keeps comparing against the last file load.
			using(StringReader ls = new StringReader(str))
			{
				Load1(ls);
				CacheRoot();
			}
		}
		/// <summary>Load from a stream</summary>
		public void Load(Stream strm)
		{
			Load1(strm);
			CacheRoot();
		}

		/// <summary>Recache the document</summary>
		public void Recache()
		{
			CacheRoot();
		}

		/// <summary>Helper funtion that will recache the document</summary>
		protected void CacheRoot()
		{
			try
			{
				// This is a counter rather than a flag, so a nested CacheRoot call made from a
				// Cache override keeps it above zero until the outer call ends. The finally keeps
				// it balanced when Cache throws.
				WithinCaching++;
				Cache();
			}
			finally
			{
				WithinCaching--;
			}
		}

		/// <summary>Try Loading the source</summary>
		public bool TryLoad()
		{
			return TryLoad(SourceUrl);
		}
		/// <summary>Try loading the start url.</summary>
		public bool TryLoad(IUrl start)
		{
            // Cleared first. A false return with no exception then means the local file was
            // absent, while a failed Load leaves its exception here.
            ExecContext.LastException = null;
            // Non-local urls skip this test, but Load still checks them and throws, and the catch
            // below turns that into false.
            if(start.IsLocalFile)
            {
                if(!start.DoesFileExist())
                    return false;
            }
			try
			{
				Load(start);
				return true;
			}
			catch(Exception ex)
			{
                ExecContext.LastException = ex;
				return false;
			}
		}

		/// <summary>Make a new BaseFile exactly like this one</summary>
		public virtual BaseFile Clone()
		{
			throw new NotImplementedException();
		}

        /// <summary>Load from a fixed source</summary>
        protected virtual void Load1()
        {
            // Every Load overload ends in a Load1 hook. A subclass must override each one it uses,
            // or that load throws NotImplementedException.
            throw new NotImplementedException();
        }
		/// <summary>Override implement this and load into the document model</summary>
		protected virtual void Load1(TextReader ls)
		{
			throw new NotImplementedException();
		}
		/// <summary>Load the file from a stream object, convert into a string then call load1(str)</summary>
		protected virtual void Load1(Stream strm)
		{
			throw new NotImplementedException();
		}

		/// <summary>Enter the resolved caches</summary>
		protected virtual void Cache()
		{}
		/// <summary>Remove the cache.  Subclasses can override.</summary>
		protected virtual void Uncache()
		{}


		/// <summary>Save to the desitnation</summary>
		protected virtual void Save1(IUrl tmpurl)
		{ 
			throw new NotImplementedException();
		}

		// *************** Save Public Interface **************
		/// <summary>Public interface to save to the file</summary>
		public void Save()
		{
			Save(SourceUrl);
		}	

        /// <summary>Back up original and modified on save</summary>
        public void Backup()
        {
            FileSystem.Default.BackupFile(SourceUrl);
        }
        /// <summary>Save all files in a folder</summary>
        public void BackupToFolder(IUrl backupfolder)
        {
            FileSystem.Default.BackupFile(backupfolder,SourceUrl);
        }

        public void SaveWithBackup()
        {
            // Backup must run before Save so the copy holds the previous contents, not the new
            // ones.
            Backup();
            Save();
        }
        public void SaveWithBackupToFolder(IUrl backupfolder)
        {
            BackupToFolder(backupfolder);
            Save();
        }

		/// <summary>Public interface to save to the file</summary>
		public void Save(IUrl tmpurl)
		{
			// Always set the save location
			if(SourceUrl == null)
				SourceUrl = tmpurl;

			// First, create the folder if it doesn't exist
			FileSystem.Default.CreateFolder(tmpurl.ToFolder());


			// Temporarily change the sourceurl back
			IUrl original = SourceUrl;
			// Uncache runs while SourceUrl points at the destination, so overrides see the save
			// target. SourceUrl is restored before writing, so saving elsewhere changes it only
			// when it was null.
			SourceUrl = tmpurl;
			Uncache();
			SourceUrl = original;

			// Write the output file
			Save1(tmpurl);

			// Set the load time
			LoadTime = DateTime.Now;
		}
		/// <summary> Count the number of occurrences in the file</summary>
		public int CountOccurrences(IFindTextSource ls)
		{
			return CountOccurrences1(ls);
		}
		/// <summary>Override this to implement CountOccurences</summary>
		protected virtual int CountOccurrences1(IFindTextSource ls)
		{
			throw new NotImplementedException();
		}
		/// <summary>Make absolute, uses the stored source url</summary>
		public int MakeAbsoluteLinks()
		{
			// Uses SourceUrl, which is null before any load or save.
			return MakeAbsoluteLinks(SourceUrl);
		}
		/// <summary>Make relative, uses the stored source url</summary>
		public int MakeRelativeLinks()
		{
			return MakeRelativeLinks(SourceUrl);
		}
		/// <summary>Make any absolute links relative based on the referred file.  Happens whenever we load/save a file with links in it</summary>
		public virtual int MakeRelativeLinks(IUrl uf)
		{
			throw new NotImplementedException();
		}
		/// <summary>Make any relative links absolute based on the referred file.  Happens whenever we load/save a file</summary>
		public virtual int MakeAbsoluteLinks(IUrl uf)
		{
			throw new NotImplementedException();
		}


		/// <summary>Fix links based on a mapping from url{url which changed on save to url} -> url{url which was read from original}</summary>
		public virtual int PatchLinks(IDictionary<IUrl,IUrl> map)
		{
			throw new NotImplementedException();
		}

	}

}
