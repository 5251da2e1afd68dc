using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>A word as it stands in the files, with its stem.</summary>
	[Table(Name = "Word")]
	public class Word
	{
		/// <summary>
		/// The database assigns the key and reads it back on insert. WordTextLower has to be kept
		/// as WordText in lower case, or searches that ignore case miss the row.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY")]
		public int ID { get; set; }

		/// <summary>The word.</summary>
		[Column(DbType = "NVarChar(256) NOT NULL")]
		public string WordText { get; set; }

		/// <summary>The word in lower case, for searches that ignore case.</summary>
		[Column(DbType = "NVarChar(256) NOT NULL")]
		public string WordTextLower { get; set; }

		/// <summary>The Stem of the word.</summary>
		[Column(DbType = "Int NOT NULL")]
		public int StemID { get; set; }
	}
}
