/*
 * Chooses whether old items are deleted or skipped.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum DeleteOldAction
	{
		Delete=0,
		Skip=1,
	}
}
