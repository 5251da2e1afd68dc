/*
 * Distinguishes find, replace and find-in-files modes.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum FindMode
	{
		Find=0,
		Replace=1,
		FindInFiles=2,
	}
}
