/*
 * Gives four flow directions, two horizontal and two vertical.
 */
namespace BELRIDOR.AppLibrary
{
	public enum Direction
	{
		LeftToRight=0,
		RightToLeft=1,
		TopToBottom=2,
		BottomToTop=3
	}
}
