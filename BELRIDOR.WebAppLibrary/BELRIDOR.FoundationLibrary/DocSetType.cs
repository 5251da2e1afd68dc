/*
 * Names the kinds of document set, with mobile variants of several.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum DocSetType
	{
		Help=0,
		Survey=1,
		Survey4Mobile=2,
		Quiz=3,
		Ballot=4,
		Help4Mobile=5,
		DocSet=6,
		DocSet4Mobile=7,
		Slideshow=8,
	}
}
