using System;
using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>The one record (ID 1) that tells which versions made the database and when it was scanned.</summary>
	[Table(Name = "Admin")]
	public class Admin
	{
		/// <summary>
		/// The ID comes from the identity column and is copied back on insert. SearchIndex reads
		/// only the record with ID 1, so a database whose admin row got another ID counts as having
		/// none.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY")]
		public int ID { get; set; }

		/// <summary>When the database was made.</summary>
		[Column(DbType = "DateTime NOT NULL")]
		public DateTime CreateDate { get; set; }

		/// <summary>The layout version of the database (SearchIndex recreates older ones).</summary>
		[Column(DbType = "Int NOT NULL")]
		public int DatabaseVersion { get; set; }

		/// <summary>When the files were last scanned.</summary>
		[Column(DbType = "DateTime NOT NULL")]
		public DateTime ScanDate { get; set; }

		/// <summary>The version of the scanner that scanned them.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int ScanVersion { get; set; }

		/// <summary>The kind of search the entries serve (0: by stem).</summary>
		[Column(DbType = "Int NOT NULL")]
		public int SearchType { get; set; }
	}
}
