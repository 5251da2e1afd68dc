namespace BELRIDOR.AppLibrary
	{
	public class TableDeleteCommand : Command
		{
		/// <summary>
		/// Label-only command; this class defines no action of its own.
		/// </summary>
		public TableDeleteCommand()
			{ Text = "Delete Table"; }
		}
	}
