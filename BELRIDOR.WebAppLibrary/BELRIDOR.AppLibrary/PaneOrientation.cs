/*
 * Gives the two pane orientations, vertical being the zero default.
 */
namespace BELRIDOR.AppLibrary
{
	public enum PaneOrientation
	{
		Vertical=0,
		Horizontal=1
	}
}
