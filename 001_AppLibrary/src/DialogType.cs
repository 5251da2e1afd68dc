namespace BELRIDOR.AppLibrary
	{
	public enum DialogType
		{
		StandardOKCancel,
		OK,
		Cancel,
		Close,
		Wizard,
		NonClosable
		}
	}
