/*
 * Dialog outcomes beyond OK and Cancel: also Close, Yes, No and Apply.
 */
namespace BELRIDOR.AppLibrary
	{
	public enum ExtendedDialogResult
		{
		Cancel,
		Close,
		OK,
		Yes,
		No,
		Apply
		}
	}
