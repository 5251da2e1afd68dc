/*
 * Enumerates dialog outcomes; Cancel is zero, so it is the default.
 */
namespace BELRIDOR.AppLibrary
{
	public enum ExtendedDialogResult
	{
		Cancel=0,
		Close=1,
		OK=2,
		Yes=3,
		No=4,
		Apply=5,
	}
}
