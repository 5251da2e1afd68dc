/*
 * Distinguishes plain save, save to and save as, numbered from zero.
 */
namespace BELRIDOR.AppLibrary
{
	public enum SaveMethod
	{
		Save=0,
		SaveTo=1,
		SaveAs=2
	}
}
