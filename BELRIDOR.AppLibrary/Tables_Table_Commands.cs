using System.Windows.Automation;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	//******************TableInsertRowAboveCommand*******************

	/// <summary>Insert row above</summary>
	public class TableInsertRowAboveCommand:Command
	{
		// ******* Constructors ************
		/// <summary>Constructor</summary>
		public TableInsertRowAboveCommand()
		{
			// Set the defaults
			Text = "Insert Row (Above)";
		}
	}
}
