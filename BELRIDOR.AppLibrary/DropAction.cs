namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// What to make of files dropped on a rich text box (chosen in the Drop Files dialog).
	/// </summary>
	public enum DropAction
	{
		/// <summary>
		/// First member, so it is the value of an unset DropAction.
		/// </summary>
		CreateHyperlinks,
		CreateImage,
	}
}
