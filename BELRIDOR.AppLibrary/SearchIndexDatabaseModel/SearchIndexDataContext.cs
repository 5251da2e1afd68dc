using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace BELRIDOR.AppLibrary.SearchIndexDatabaseModel
{
	/// <summary>
	/// The LINQ to SQL context of a search index database (a SQL Server Compact file made from
	/// SearchIndexTemplate.sdf): the files of the indexed folder, the words and stems found in
	/// them, and where each word stands.
	/// </summary>
	[Database(Name = "SearchIndex")]
	public class SearchIndexDataContext : DataContext
	{
		/// <summary>
		/// One attribute mapping source is shared by every context, so the mapping attributes are
		/// read into a model once rather than once per context.
		/// </summary>
		static readonly MappingSource _smMappingSource = new AttributeMappingSource();

		public SearchIndexDataContext(IDbConnection connection) : base(connection, _smMappingSource)
		{
		}

		/// <summary>
		/// Each table property returns a queryable table. No rows load until a query over it is
		/// enumerated.
		/// </summary>
		public Table<Admin> Admins { get { return GetTable<Admin>(); } }
		public Table<File> Files { get { return GetTable<File>(); } }
		public Table<Stem> Stems { get { return GetTable<Stem>(); } }
		public Table<Word> Words { get { return GetTable<Word>(); } }
		public Table<SearchEntry> SearchEntries { get { return GetTable<SearchEntry>(); } }
	}
}
