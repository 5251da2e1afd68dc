/*
 * Places a pane pinned, docked to a side, floating, filled or as a document.
 */
namespace BELRIDOR.AppLibrary
{
	public enum PaneDockStyle
	{
		PinnedLeft=0,
		PinnedRight=1,
		PinnedTop=2,
		PinnedBottom=3,
		Left=4,
		Right=5,
		Top=6,
		Bottom=7,
		Floating=8,
		Filled=9,
		Document=10,
	}
}
