/*
 * Chooses whether a file tree operation stays shallow or goes deep.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum FileTreeOperation
	{
		Shallow=0,
		Deep=1
	}
}
