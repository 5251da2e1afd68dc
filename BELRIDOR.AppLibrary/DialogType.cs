namespace BELRIDOR.AppLibrary
	{
	public enum DialogType
		{
		StandardOKCancel,
		OK,
		Cancel,
		Close,
		Wizard,
		NonClosable,
		NoHelpButton = StandardOKCancel, // the names the TELDEDOR user interface gives the OK/Cancel dialog
		/// <summary>
		/// All three names share one value, so ToString may return any of them.
		/// </summary>
		ApplyAndCancel = StandardOKCancel
		}
	}
