using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>One place a word stands in a file.</summary>
	[Table(Name = "SearchEntry")]
	public class SearchEntry
	{
		/// <summary>
		/// The database assigns the key and reads it back on insert. FileID and PhraseID are plain
		/// integer columns with no mapped association, so lookups across tables are written as
		/// explicit joins.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY")]
		public int ID { get; set; }

		/// <summary>The File.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int FileID { get; set; }

		/// <summary>The Word.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int PhraseID { get; set; }

		/// <summary>The position of the word in the file.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int WordIndex { get; set; }

		/// <summary>How much the place weighs (a title more than body text).</summary>
		[Column(DbType = "Int NOT NULL")]
		public int Ranking { get; set; }
	}
}
