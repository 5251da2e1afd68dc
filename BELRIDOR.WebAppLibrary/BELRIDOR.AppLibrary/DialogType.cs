/*
 * Lists dialog button layouts, from standard OK/Cancel to non-closable.
 */
namespace BELRIDOR.AppLibrary
{
	public enum DialogType
	{
		StandardOKCancel=0,
		OK=1,
		Cancel=2,
		Close=3,
		Wizard=4,
		NonClosable=5
	}
}
