/*
 * Sets how a container arranges panes: splitters, accordions, MDI or tabs.
 */
namespace BELRIDOR.AppLibrary
{
	public enum PaneContainerStyle
	{
		AutoSplitter=0,
		VerticalSplitter=1,
		HorizontalSplitter=2,
		Accordion=3,
		AutoAccordion=4,
		Mdi=5,
		Tab=6,
		BottomTab=7,
		LeftTab=8,
		RightTab=9,
	}
}
