using System;
using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>A file of the indexed folder.</summary>
	[Table(Name = "File")]
	public class File
	{
		/// <summary>
		/// The database assigns this key when the row is inserted, and AutoSync.OnInsert reads it
		/// back into ID after SubmitChanges. Until the File is submitted, ID holds no stored value.
		/// SearchEntry rows refer to a file by this ID, so a file has to be submitted before its
		/// entries can point at it.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY")]
		public int ID { get; set; }

		/// <summary>The path relative to the indexed folder.</summary>
		[Column(DbType = "NVarChar(1024) NOT NULL")]
		public string Path { get; set; }

		/// <summary>The file name.</summary>
		[Column(DbType = "NVarChar(260) NOT NULL")]
		public string Name { get; set; }

		/// <summary>The extension.</summary>
		[Column(DbType = "NVarChar(64)")]
		public string Extension { get; set; }

		/// <summary>The title the indexer found in the file.</summary>
		[Column(DbType = "NVarChar(1024)")]
		public string Title { get; set; }

		/// <summary>The kind of file (0: any).</summary>
		[Column(DbType = "Int NOT NULL")]
		public int FileType { get; set; }

		/// <summary>The hash of the content when it was scanned.</summary>
		[Column(DbType = "NVarChar(128)")]
		public string FileHash { get; set; }

		/// <summary>When the file was made.</summary>
		[Column(DbType = "DateTime NOT NULL")]
		public DateTime CreateDate { get; set; }

		/// <summary>When the file was last written.</summary>
		[Column(DbType = "DateTime NOT NULL")]
		public DateTime EditDate { get; set; }

		/// <summary>When the file was last scanned.</summary>
		[Column(DbType = "DateTime NOT NULL")]
		public DateTime ScanDate { get; set; }

		/// <summary>The version of the scanner that scanned it.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int ScanVersion { get; set; }
	}
}
