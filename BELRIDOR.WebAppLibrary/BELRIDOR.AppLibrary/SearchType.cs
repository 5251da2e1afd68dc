/*
 * Selects stem indexing or an n-gram size from one to three.
 */
namespace BELRIDOR.AppLibrary
{
	public enum SearchType
	{
		Stem=0,
		NGram1=1,
		NGram2=2,
		NGram3=3	
	}
}
