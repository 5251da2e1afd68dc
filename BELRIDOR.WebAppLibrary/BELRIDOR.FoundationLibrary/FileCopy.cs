/*
 * Selects which files a copy takes: all, new, changed, or both.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum FileCopy
	{
		CopyAll=0,
		CopyNewAndChanged=1,
		CopyNew=2,
		CopyChanged=3,
	}
}
