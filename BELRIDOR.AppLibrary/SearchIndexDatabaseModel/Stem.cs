using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>The stemmed form that words are looked up by.</summary>
	[Table(Name = "Stem")]
	public class Stem
	{
		/// <summary>
		/// The database assigns the key and reads it back on insert. Word.StemID refers to this ID.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY")]
		public int ID { get; set; }

		/// <summary>The stem.</summary>
		[Column(DbType = "NVarChar(256) NOT NULL")]
		public string StemText { get; set; }
	}
}
