/*
 * Chooses whether a folder copy skips or keeps empty folders.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum FolderCopy
	{
		SkipEmpty=0,
		CopyEmpty=1
	}
}
