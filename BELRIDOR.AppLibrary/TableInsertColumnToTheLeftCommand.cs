namespace BELRIDOR.AppLibrary
	{
	public class TableInsertColumnToTheLeftCommand : Command
		{
		/// <summary>
		/// The label names the side; the class itself performs no insertion.
		/// </summary>
		public TableInsertColumnToTheLeftCommand()
			{ Text = "Insert Column (Left)"; }
		}
	}
