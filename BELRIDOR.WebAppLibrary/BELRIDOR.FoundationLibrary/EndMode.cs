/*
 * Ends a pending change by cancelling or committing it.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum EndMode
	{
		Cancel=0,
		Commit=1
	}
}
