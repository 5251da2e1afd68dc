/*
 * Reduces a term to its stem, ignoring letter case.
 */
namespace BELRIDOR.AppLibrary
{
	public interface StemmerInterface
	{
		string stemNoCaseTerm(string s);
	}
}
