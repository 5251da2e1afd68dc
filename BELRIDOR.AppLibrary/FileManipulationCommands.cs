namespace BELRIDOR.AppLibrary
{
    /******************************FileMakeWritableCommand********************/
    /// <summary>
    /// Command that makes a Text file writable (via a dialog box)
    /// </summary>
	public class FileMakeWritableCommand: Command
	{
		//******** Constructors ***********
		/// <summary>Set the text</summary>
		public FileMakeWritableCommand()
		{
			// The ellipsis marks that a dialog follows. FileMakeSelectedWritableCommand inherits
			// this text unchanged, so both menu entries show the same words.
			Text = "Make Writable...";
		}
	}

    //******************************FileMakeSelectedWritableCommand********************/
    /// <summary>
    /// Command that makes a Text file writable (without a confirmation dialog box)
    /// </summary>
	public class FileMakeSelectedWritableCommand: FileMakeWritableCommand
	{
		//******** Constructors ***********
		/// <summary>Nothing extra</summary>
		public FileMakeSelectedWritableCommand()
		{
		}
	}

}
