/*
 * Adds files, receiving an integer id, and phrase entries under stems.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public interface IWritableSearchDatabase
	{
	    int AddFile(IUrl url);
		void AddEntry(string phrase, string stem, SearchDatabaseEntry entry);
	}
}
