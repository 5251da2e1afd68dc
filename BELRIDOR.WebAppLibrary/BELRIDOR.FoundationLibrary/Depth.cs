/*
 * Chooses between a shallow and a deep walk.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum Depth
	{
		Shallow=0,
		Deep=1
	}
}
