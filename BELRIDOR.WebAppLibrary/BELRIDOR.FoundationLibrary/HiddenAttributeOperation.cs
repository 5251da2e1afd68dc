/*
 * Chooses whether hidden files are included in or excluded from an operation.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum HiddenAttributeOperation
	{
		Include=0,
		Exclude=1
	}
}
