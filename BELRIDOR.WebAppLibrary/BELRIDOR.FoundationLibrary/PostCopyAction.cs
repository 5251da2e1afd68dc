/*
 * Chooses whether copied files become writable, read-only or stay unchanged.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum PostCopyAction
	{
		None=0,
		MakeWritable=1,
		MakeReadOnly=2
	}
}
