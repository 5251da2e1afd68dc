/*
 * Wraps a zip package holding an XML archive description (Archive.xml), the analytics data
 * (Archive.teldedor), a log text (Archive.txt) and cached source files. CreatePackage starts an
 * empty package for writing, while OpenPackage opens one read-only and loads the description and
 * the analytics file from it. One of the two must run before any Add or Get method, since all of
 * them work on FilePackage. The package is added to ThingsToDispose, so disposing the controller
 * also releases it. Demo opens an embedded sample archive on first use and returns that same
 * instance afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using BELRIDOR.FoundationLibrary;


namespace BELRIDOR.WebAnalyticsLibrary
{
	public class DataArchive : DisposableController
	{
        /// <summary>
        /// Null until CreatePackage or OpenPackage sets it.
        /// </summary>
        private ZipFile FilePackage { get; set; }

		public DataArchiveFile ArchiveFile { get; private set; }

		public WebAnalyticsFile AnalyticsFile { get; set; }

		public static string Extension
		{
			get
			{
                return FileExtensions.RalrarexAnalyticsArchive.DefaultExtension;
			}
		}

		static DataArchive _mDemo;
		public static DataArchive Demo
		{
			get
			{
				if (_mDemo != null)
					return _mDemo;

				_mDemo = new DataArchive();
				_mDemo.OpenPackage(new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Demo2009.wargzip"));

				return _mDemo;
			}
		}
			
		public DataArchive()
		{
		}

        /// <summary>
        /// ArchiveFile and AnalyticsFile are left as they are; the caller fills the new package
        /// through the Add methods.
        /// </summary>
        public void CreatePackage(IUrl url)
        {
            FilePackage = new ZipFile();
            FilePackage.Create(url);
            ThingsToDispose.Add(FilePackage);
        }

        public void OpenPackage(IUrl url)
        {
            FilePackage = FileSystem.Default.OpenZipFile(url, FileAccess.Read, FileShare.Read);
            ThingsToDispose.Add(FilePackage);

            // The description is read from Archive.xml before the analytics data from
            // Archive.teldedor; a missing entry fails here, before AnalyticsFile is linked back to
            // this archive.
            ArchiveFile = new DataArchiveFile();
            ArchiveFile.Load(FilePackage.GetStream(new Url("Archive.xml")));

            AnalyticsFile = new TeldedorWebAnalyticsFile();
            AnalyticsFile.Load(FilePackage.GetStream(new Url("Archive.teldedor")));

            AnalyticsFile.Archive = this;
        }

		public void ClosePackage()
		{
			FilePackage.Close();
		}

        public void AddAnalyticsFile(WebAnalyticsFile file)
        {
            FilePackage.AddFile(new Url("Archive.teldedor"), file.SaveToString());
        }

        public Stream GetAnalyticsFile()
        {
            return FilePackage.GetStream(new Url("Archive.teldedor"));
        }

        public void AddArchiveFile(DataArchiveFile file)
        {
            ArchiveFile = file;
            FilePackage.AddFile(new Url("Archive.xml"), file.SaveToString());
        }

        public void AddLogFile(string text)
        {
            FilePackage.AddFile(new Url("Archive.txt"), text);
        }

        /// <summary>
        /// The check uses only the source's file name, so a second file with the same name is
        /// skipped even if it comes from another folder.
        /// </summary>
        public void AddCacheFile(IUrl src)
        {
            if (FilePackage.DoesFileExist(new Url(src.Name)))
                return;

            FilePackage.AddFile(src);
        }

        public void AddCacheFileDescription(IUrl src, string section, string tablename)
        {
            // For a source visits.csv and section Top pages, the name begins visits_Top pages_ and
            // becomes visits_Top_pages_ once spaces turn into underscores. The entry's content is
            // the table name itself, and an existing entry is kept as it is.
            string fn = "{0}_{1}_{2}.txt".Fmt(src.NameWithoutExtension, section, tablename.ToFileName());
            fn = fn.Replace(" ", "_");
            var u = new Url(fn);
            if (FilePackage.DoesFileExist(u))
                return;

            FilePackage.AddFile(u, tablename);
        }

        /// <summary>
        /// Returns an address inside the zip built from the package's SourceUrl, or null when no
        /// entry has that name, so callers must check for null.
        /// </summary>
        public IUrl GetCacheFile(IUrl src)
        {
            var u = FilePackage.SourceUrl.AddWithinZipFile(src.Name);
            if (!FilePackage.DoesFileExist(u))
                return null;

            return u;
        }
	}


}
