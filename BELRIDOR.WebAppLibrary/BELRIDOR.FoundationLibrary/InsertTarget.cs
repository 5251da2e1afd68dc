/*
 * Places an insertion before, after, just after the head or before the tail.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum InsertTarget
	{
		Before,
		After,
		AfterHead,
		BeforeTail
	}
}
