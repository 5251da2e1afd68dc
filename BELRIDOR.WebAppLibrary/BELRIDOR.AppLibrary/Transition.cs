/*
 * Chooses a page transition; Inherit, the zero default, defers to the container.
 */
namespace BELRIDOR.AppLibrary
{
	public enum Transition
	{
		Inherit=0,
		None=1,
		Push=2,
		Slide=3,
		Fade=4,
	}
}
