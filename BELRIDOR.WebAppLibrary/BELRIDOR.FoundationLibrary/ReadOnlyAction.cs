/*
 * Decides how read-only targets are met: made writable, skipped or thrown on.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum ReadOnlyAction
	{
		MakeWritable=0,
		Skip=1,
		Throw=2
	}
}
