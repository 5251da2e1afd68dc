/*
 * Sets how a page selector is drawn: tabs on any side, a wizard, or a single page.
 */
namespace BELRIDOR.AppLibrary
{
	public enum PageSelectorStyle
	{
		LeftTab=0,
		RightTab=1,
		TopTab=2,
		BottomTab=3,
		Wizard=4,
		SinglePage=5,
	}
}
